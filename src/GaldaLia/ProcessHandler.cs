/*
 * Reprocesses attendance for a table of employees over a date range, picking one of three
 * processing engines for each employee. ReporcessEmployeeData reads each row's EmpId and BranchId
 * and asks CreateJsonDataHelper for that branch's visibility status. It then calls ReStart on the
 * matching engine with the range cut down to dates. A failure stops the loop, sets ErrorFlag and
 * ErrorLog and returns false, and nothing in this class undoes the ReStart calls already made.
 */
using System;
using System.Data;
using Employees;
using Core;
using TimeManager.AttendanceProcess;

namespace GaldaLia
{
    public class ProcessHandler
    {
        private ClsSQLHelper objSQL;
        private TimeManager.AttendanceProcess.cls24HoursSimpleProcess ObjViHours;
        private Employee objEmp;
        private clsSimpleProcess objEPro;
        private clsVisiblilityProcess objViPro;
        private CreateJsonDataHelper objCDH;

        /// <summary>
        /// Set to true only by the catch block of ReporcessEmployeeData.
        /// </summary>
        public bool ErrorFlag
        {
            get
            {
                return vErrorFlag;
            }

            set
            {
                vErrorFlag = value;
            }
        }
        public string ErrorLog
        {
            get
            {
                return vErrorLog;
            }

            set
            {
                vErrorLog = value;
            }
        }

        public void ClearErrors()
        {
            this.vErrorFlag = false;
            this.vErrorLog = string.Empty;
        }
        private string vErrorLog = string.Empty;
        private bool vErrorFlag = false;
        private int AccountId = 0;
        /// <summary>
        /// Every engine and helper is built for the same account id, and that id also chooses the
        /// engine paths below.
        /// </summary>
        public ProcessHandler(int vAccountId)
        {
            AccountId = vAccountId;
            this.objSQL = new ClsSQLHelper(vAccountId);
            this.objEmp = new Employee(vAccountId);
            this.objEPro = new clsSimpleProcess(vAccountId);
            this.ObjViHours = new cls24HoursSimpleProcess(vAccountId);

            this.objViPro = new clsVisiblilityProcess(vAccountId);

            this.objCDH = new CreateJsonDataHelper(vAccountId);
        }


        /// <summary>
        /// Expects EmpId and BranchId columns that convert to int. Each row's own BranchId drives
        /// both the visibility check and the ReStart call. A negative EmpId makes Convert.ToUInt32
        /// throw, which ends in false.
        /// </summary>
        public bool ReporcessEmployeeData(DataTable tblEmp, DateTime vFromDate, DateTime vToDate, int vBranchId)
        {
            try
            {
                ClearErrors();
                if (tblEmp.Rows.Count > 0)
                {
                    foreach (DataRow dr in tblEmp.Rows)
                    {
                        int EmployeeId = Convert.ToInt32(dr["EmpId"]);
                        int BranchId = Convert.ToInt32(dr["BranchId"]);
                        #region ByTrigger
                        // Zero counts as an error only when the helper's ErrorFlag is set. A clean
                        // zero, like any value other than 1, goes to the simple engine.
                        int isByTrigger = objCDH.BranchVisibilityStatus(BranchId);
                        if (isByTrigger == 0)
                        {
                            if (this.objCDH.ErrorFlag)
                            {
                                throw new Exception(objCDH.ErrorLog);
                            }
                        }
                        if (isByTrigger == 1)
                        {
                            // With status 1, account 251 uses the visibility engine and every
                            // other account uses the 24-hour engine.
                            if (AccountId == 251)
                            {
                                bool IsSuccess = objViPro.ReStart(Convert.ToUInt32(EmployeeId), vFromDate.Date, vToDate.Date, BranchId);
                                if (IsSuccess == false)
                                {
                                    throw new Exception("Error in Process For Employee Id : " + EmployeeId);
                                }
                            }
                            else
                            {
                                bool IsSuccess = ObjViHours.ReStart(Convert.ToUInt32(EmployeeId), vFromDate.Date, vToDate.Date, BranchId);
                                if (IsSuccess == false)
                                {

                                    // For account 238 a failed 24-hour restart skips that employee
                                    // and moves on; for other accounts it aborts the whole run.
                                    if (this.AccountId == 238)
                                    {
                                        continue;
                                    }
                                    else
                                    {

                                        throw new Exception("Error in Process For Employee Id : " + EmployeeId);
                                    }
                                }
                            }
                        }
                        #endregion
                        else
                        {
                            // The simple engine runs for every visibility status other than 1.
                            bool IsSuccess = objEPro.ReStart(Convert.ToUInt32(EmployeeId), vFromDate.Date, vToDate.Date, BranchId);
                            if (IsSuccess == false)
                            {
                                throw new Exception("Error in Process For Employee Id : " + EmployeeId);
                            }
                        }
                    }
                }
                // An empty table also returns true, without any processing.
                return true;
            }
            catch (Exception ex)
            {
                // The message names the method and includes the failing employee id or the
                // helper's error text.
                this.vErrorFlag = true;
                this.vErrorLog = "ReporcessEmployeeData :" + ex.Message;
                return false;
            }
        }
    }
}
