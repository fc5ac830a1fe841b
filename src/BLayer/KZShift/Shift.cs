/*
 * Describes one shift for an account and fetches the account's break rules with age groups through
 * a separate JSON data helper. The helper signals failure by returning null. That null is turned
 * into an exception carrying the helper's own ErrorLog, so a single catch block records it. After
 * a null result, callers read ErrorFlag and ErrorLog.
 */
using System;
using System.Data;

namespace KZShift
{
    public class Shift
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;

        public Shift(int vAccountId)
        {
            this.vAccountId = vAccountId;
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

        public object ShiftId { get; set; }
        public object ShiftName { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }

        public DataTable GetBreakRulesWithAgeGroup()
        {
            try
            {
                ClearErrors();
                GaldaLia.CreateJsonDataHelper objDataHelper = new GaldaLia.CreateJsonDataHelper(vAccountId);
                DataTable dt = objDataHelper.GetBreakRulesWithAgeGroup();
                // A null table means the helper failed; its message is reused so the real cause
                // reaches this object's ErrorLog.
                if (dt == null)
                    throw new Exception(objDataHelper.ErrorLog);
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetBreakRulesWithAgeGroup:- " + ex.Message;
                return null;
            }
        }
    }
}
