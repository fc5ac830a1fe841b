/*
 * Reads the company's payroll details into a JSON string, and stores an employee's basic, bank and
 * payroll details through objdatahelper. Each method calls objdatahelper, checks its ErrorFlag and
 * ErrorLog, and turns a reported failure into an exception. The catch blocks record the message,
 * prefixed with the method name. The store methods return false on failure, while the read method
 * returns the error text in place of JSON.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Data;
using Common;


namespace GaldaLia
{
    public partial class CreateJsonClass
    {
        #region :Enumerations:

        /// <summary>
        /// Members have explicit values, so their integer form does not depend on the order they
        /// are declared in.
        /// </summary>
        public enum Functions
        {
            ScheduleOverride = 1189,
            Holiday = 1008,
            AccruedHoliday = 1009
        }

        public enum Action
        {
            Access = 1,
            View = 2,
            Add = 3,
            Edit = 4,
            Delete = 5
        }

        /// <summary>
        /// Default is 0, the value a zero-initialized field of this enum takes.
        /// </summary>
        public enum ProcessMode
        {
            Default = 0,
            ShiftAdd = 1,
            ShiftDelete = 2,
            LeaveAdd = 3,
            LeaveDelete = 4,
            NoChanges = 5,
            ScheduleLock = 6
        }

        public enum Wise
        {
            Employee = 1,
            Jobrole = 2
        }
        public enum View
        {
            Daily = 1,
            Weekly = 2,
            TwoWeekly = 3,
            FourWeekly = 4
        }
        #endregion

        #region public functions
        public String GetPayrollCompDetails()
        {
            try
            {
                ocpayroll = new Payroll.PayrollDBHelper(this.cAccountId);

                Dictionary<string, object> jsonDictionary = new Dictionary<string, object>();
                // A null table means the helper failed, so its ErrorFlag decides whether its own
                // log or a generic message is thrown.
                DataTable dt = objdatahelper.GetPayrollCompDetails(0);

                if (dt == null)
                {
                    if (objdatahelper.ErrorFlag)
                        throw new Exception(objdatahelper.ErrorLog);
                    else
                        throw new Exception("Unknown Execption in Decrypt");
                }

                // Each row adds seven keys under the JSON names used here; for example, column
                // CompName becomes key CompanyName. Convert.ToString turns a DBNull value into an
                // empty string.
                foreach (DataRow dr in dt.Rows)
                {
                    jsonDictionary.Add("CompanyName", Convert.ToString(dr["CompName"]));
                    jsonDictionary.Add("Address", Convert.ToString(dr["Address"]));
                    jsonDictionary.Add("PayeRef", Convert.ToString(dr["PayeRef"]));
                    jsonDictionary.Add("AORef", Convert.ToString(dr["AORef"]));
                    jsonDictionary.Add("AccName", Convert.ToString(dr["AccName"]));
                    jsonDictionary.Add("AccNo", Convert.ToString(dr["AccNo"]));
                    jsonDictionary.Add("SortCode", Convert.ToString(dr["SortCode"]));
                }
                // With zero rows the dictionary stays empty and giveJson receives it as it is.
                return giveJson(jsonDictionary);
            }
            catch (Exception Ex)
            {
                // Both success and failure return a string, so callers check ErrorFlag to tell
                // JSON from a message such as "GetPayrollCompDetails :" followed by the exception
                // text.
                ErrorFlag = true;
                ErrorLog = "GetPayrollCompDetails :" + Ex.Message;
                return ErrorLog;

            }

        }
        public bool StoreEmpBasicDetails(int vempid, string tel, DateTime DOB, string Email, string address)
        {
            try
            {
                // Clears earlier errors so that a false return reflects only this call.
                ClearErrors();

                objdatahelper.StoreEmpBasicDetails(vempid, tel, DOB, Email, address);

                // The helper reports failure through its flags instead of throwing, so this check
                // sends that failure to the catch block.
                if (objdatahelper.ErrorFlag)
                    throw new Exception(objdatahelper.ErrorLog);

                return true;
            }
            catch (Exception Ex)
            {
                // Failure is recorded in vErrorFlag and vErrorLog, not in the ErrorFlag and
                // ErrorLog fields set by GetPayrollCompDetails.
                vErrorFlag = true;
                vErrorLog = "StoreEmpBasicDetails :" + Ex.Message;
                return false;
            }
        }

        public bool StoreEmpBankDetails(int vempid, string AccNo, string Sortcode, string accName)
        {
            try
            {
                ClearErrors();

                // Uses the same flag check as StoreEmpBasicDetails, with only the stored fields
                // changing.
                objdatahelper.StoreEmpBankDetails(vempid, AccNo, Sortcode, accName);

                if (objdatahelper.ErrorFlag)
                    throw new Exception(objdatahelper.ErrorLog);

                return true;
            }
            catch (Exception Ex)
            {
                vErrorFlag = true;
                vErrorLog = "StoreEmpBankDetails :" + Ex.Message;
                return false;
            }
        }

        public bool StoreEmpPayrollDetails(int vempid, string PayFreq, string taxcode, string NINO, int userid)
        {
            try
            {
                ClearErrors();

                // userid is passed through with the payroll fields.
                objdatahelper.StoreEmpPayrollDetails(vempid, PayFreq, taxcode, NINO, userid);

                if (objdatahelper.ErrorFlag)
                    throw new Exception(objdatahelper.ErrorLog);

                return true;
            }
            catch (Exception Ex)
            {
                vErrorFlag = true;
                vErrorLog = "StoreEmpPayrollDetails :" + Ex.Message;
                return false;
            }
        }
        #endregion
    }
}
