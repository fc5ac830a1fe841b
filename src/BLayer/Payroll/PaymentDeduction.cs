/*
 * Fetches an employee's payments and payroll deductions for a period through a new
 * GaldaLia.CreateJsonDataHelper per call, bound to this object's account. A null table from the
 * helper is turned into an exception, so the catch records the helper's ErrorLog behind the method
 * name and returns null. A table with no rows counts as success.
 */
using System;
using System.Data;

namespace Payroll
{
    public class PaymentDeduction
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;

        public PaymentDeduction(int AccountId)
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

        /// <summary>
        /// Each fetch calls this first, so the error properties describe only the latest call.
        /// </summary>
        public void ClearErrors()
        {
            vErrorFlag = false;
            vErrorLog = string.Empty;
        }

        public DataTable GetEmpPayments(int pEmpId, int pPeriodId)
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                DataTable dt = objDataHelper.GetEmpPayments(pEmpId, pPeriodId);
                if (dt == null)
                    throw new Exception(objDataHelper.ErrorLog);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpPayments:- " + ex.Message;
                return null;
            }
        }

        public DataTable GetEmpPayrollDeductions(int pEmpId, int pPeriodId)
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                DataTable dt = objDataHelper.GetEmpPayrollDeductions(pEmpId, pPeriodId);
                // Null is the only failure signal checked, and the helper's ErrorLog is carried
                // over as the message.
                if (dt == null)
                    throw new Exception(objDataHelper.ErrorLog);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpPayrollDeductions:- " + ex.Message;
                return null;
            }
        }
    }
}
