using System;
using System.Data;
using Core;
using Leaves;

namespace KZShift
{
    public class Shift
    {
        int vAccountId;
        bool vErrorFlag;
        string vErrorLog = string.Empty;
        ClsSQLHelper objSql;
        LeaveData objData;

        public Shift(int vAccountId)
        {
            this.vAccountId = vAccountId;
            objSql = new ClsSQLHelper(vAccountId);
            objData = new LeaveData(objSql);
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
                DataTable dtSp = objData.Table("spGetBreakRulesWithAgeGroup", null);
                DataTable dt = new DataTable();
                dt.Columns.Add("Id", typeof(int));
                dt.Columns.Add("AgeId", typeof(int));
                dt.Columns.Add("FromAge", typeof(int));
                dt.Columns.Add("ToAge", typeof(int));
                dt.Columns.Add("FromEmpHours", typeof(int));
                dt.Columns.Add("ToEmpHours", typeof(int));
                dt.Columns.Add("Paid", typeof(double));
                dt.Columns.Add("UnPaid", typeof(double));
                dt.Columns.Add("AgeFDate", typeof(DateTime));
                dt.Columns.Add("AgeTDate", typeof(DateTime));
                dt.Columns.Add("BreakFDate", typeof(DateTime));
                dt.Columns.Add("BreakTDate", typeof(DateTime));
                foreach (DataRow dr in dtSp.Rows)
                    dt.Rows.Add(dr["Id"], dr["AgeId"], dr["FromAge"], dr["ToAge"], dr["FromEmpHourWork"], dr["ToEmpHourWork"],
                        Convert.ToDouble(dr["Paid"]), Convert.ToDouble(dr["UnPaid"]), dr["AgeFromDate"], dr["AgeToDate"],
                        dr["BreakFromDate"], dr["BreakToDate"]);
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
