/*
 * Fetches three tables for an employee and period by handing each call to a new
 * GaldaLia.CreateJsonDataHelper for the same account. Each method treats a null table as failure:
 * it raises the helper's ErrorLog, catches it and stores it behind its own prefix, then returns
 * null. Every fetch clears the error state first, so ErrorFlag and ErrorLog describe only the most
 * recent call.
 */
using System;
using System.Data;

namespace Payroll
{
    public class PayDedDBHelper
    {
        /// <summary>
        /// Only passed on to the helpers; this class opens no connection itself.
        /// </summary>
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;

        public PayDedDBHelper(int AccountId)
        {
            vAccountId = AccountId;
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

        public DataTable GetEmpPayDeducsCommonData(int pEmpId, int pPeriodId)
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                DataTable dt = objDataHelper.GetEmpPayDeducsCommonData(pEmpId, pPeriodId);
                // A null table is the helper's failure signal: a helper log of "x" ends up as
                // "GetEmpPayDeducsCommonData:- x".
                if (dt == null)
                    throw new Exception(objDataHelper.ErrorLog);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpPayDeducsCommonData:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetEmpAttachmentMaster(int pEmpId, int pPeriodId)
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                DataTable dt = objDataHelper.GetEmpAttachmentMaster(pEmpId, pPeriodId);
                if (dt == null)
                    throw new Exception(objDataHelper.ErrorLog);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpAttachmentMaster:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetAttachmentDeductions(int pEmpId, int pPeriodId)
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                // This follows the same pattern as the two methods above: a table with no rows is
                // returned as success, and only null counts as failure.
                DataTable dt = objDataHelper.GetAttachmentDeductions(pEmpId, pPeriodId);
                if (dt == null)
                    throw new Exception(objDataHelper.ErrorLog);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetAttachmentDeductions:- " + ex.Message;
                return null;
            }
        }
    }
}
