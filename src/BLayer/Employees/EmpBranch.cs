/*
 * Holds only an account id, a ClsSQLHelper built from it and the error flag and log pattern; it
 * has no data methods, so ErrorFlag and ErrorLog change only through their setters or ClearErrors.
 */
using Core;

namespace Employees
{
    public class EmpBranch
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;

        public EmpBranch(int AccountId)
        {
            vAccountId = AccountId;
            objSql = new ClsSQLHelper(AccountId);
        }

        public bool ErrorFlag
        {
            get { return vErrorFlag; }
            set { vErrorFlag = value; }
        }

        public string ErrorLog
        {
            get { return vErrorLog; }
            set { vErrorLog = value; }
        }

        public void ClearErrors()
        {
            vErrorFlag = false;
            vErrorLog = string.Empty;
        }
    }
}
