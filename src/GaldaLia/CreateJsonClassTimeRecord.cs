/*
 * Thin wrappers over objdatahelper lookups for one employee. A null table from the helper is
 * thrown again with the helper's ErrorLog and recorded in vErrorFlag and vErrorLog, and the caller
 * gets null or false. Two pure helpers sit alongside: a minute difference and the XML employee
 * list.
 */
using System;
using System.Data;

namespace GaldaLia
{
    // Members the other CreateJsonClass parts call: shifts, time records and transfers of one employee.
    public partial class CreateJsonClass
    {
        public int CalculateInOutTime(DateTime vInTime, DateTime vOutTime)
        {
            // Whole minutes, rounded to nearest with ties to even: 09:00 to 17:30 gives 510, a
            // 90.5-minute span gives 90, and an out time before the in time gives a negative
            // value.
            return Convert.ToInt32((vOutTime - vInTime).TotalMinutes);
        }

        public DataTable tblEmpShiftAll(int vEmpId, DateTime vFromDate, DateTime vToDate)
        {
            // Only reorders the arguments: the employee id moves to the end.
            return GetEmpShiftForSpecificEmp(vFromDate, vToDate, vEmpId);
        }

        public DataTable GetEmployeeTimeRecord(int vEmpId, DateTime vFromDate, DateTime vToDate)
        {
            try
            {
                ClearErrors();
                DataTable tbl = objdatahelper.GetEmployeeTimeRecord(vEmpId, vFromDate, vToDate);
                if (tbl == null)
                    throw new Exception(objdatahelper.ErrorLog);
                return tbl;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmployeeTimeRecord:-" + ex.Message;
                return null;
            }
        }

        public bool IsTransferAvailble(int vEmpId)
        {
            try
            {
                ClearErrors();
                DataTable tbl = objdatahelper.GetEmpTransferDetails(vEmpId);
                if (tbl == null)
                    throw new Exception(objdatahelper.ErrorLog);
                // A failed lookup also returns false, so only ErrorFlag tells it apart from an
                // employee with no transfer rows.
                return tbl.Rows.Count > 0;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "IsTransferAvailble:-" + ex.Message;
                return false;
            }
        }

        public DataTable GetEmpTransferDetail(DateTime vFromDate, int vEmpId)
        {
            try
            {
                ClearErrors();
                // This method takes the date first, but the helper takes the employee first.
                DataTable tbl = objdatahelper.GetTransferDetail(vEmpId, vFromDate);
                if (tbl == null)
                    throw new Exception(objdatahelper.ErrorLog);
                return tbl;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetEmpTransferDetail:-" + ex.Message;
                return null;
            }
        }

        // The weekly view (WMA) lists employees under Emp_Id, the daily view under EmpId.
        private string GenerateEMP_Xmlv3(DataTable vEmpIdTbl, string vAttMode)
        {
            string vColumn = vAttMode == "WMA" ? "Emp_Id" : "EmpId";
            string vEmpCond = "<Emp>";
            foreach (DataRow dr in vEmpIdTbl.Rows)
            {
                // Rows holding 4 and 9 give <Emp><id>4</id><id>9</id></Emp>, and an empty table
                // gives <Emp></Emp>. A table without the chosen column makes the indexer throw,
                // and nothing here catches it.
                vEmpCond = vEmpCond + "<id>" + Convert.ToString(dr[vColumn]) + "</id>";
            }
            vEmpCond = vEmpCond + "</Emp>";
            return vEmpCond;
        }
    }
}
