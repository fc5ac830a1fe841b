-- Attendance and scheduling: time records (the attendance register rows), breaks, comments, locks, availability,
-- branch budgets (KPIs) and schedule totals, job roles over time, and the employee detail procedures of the CreateJsonDataHelper files.
-- Loads right after 00_core.sql: ALTERs here touch core tables only; the procedures read tables of later files at run time.
ALTER TABLE tblBranch ADD COLUMN IF NOT EXISTS NightHoursFlag INT NOT NULL DEFAULT 0;
ALTER TABLE tblJobRole ADD COLUMN IF NOT EXISTS IgnoreBreak INT NOT NULL DEFAULT 0;
ALTER TABLE tblJobRole ADD COLUMN IF NOT EXISTS ExcludeSchedule INT NOT NULL DEFAULT 0;
ALTER TABLE tblJobRole ADD COLUMN IF NOT EXISTS NightHrExclude INT NOT NULL DEFAULT 0;
ALTER TABLE tblEmpJobRole ADD COLUMN IF NOT EXISTS FromDate DATETIME NULL;
ALTER TABLE tblEmpJobRole ADD COLUMN IF NOT EXISTS ToDate DATETIME NULL;

-- breaks taken inside a time record (an attendance register row)
CREATE TABLE tblBreakRecord (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  AttRegId INT NOT NULL,
  BreakOut DATETIME NOT NULL,
  BreakIn DATETIME NOT NULL
);

CREATE TABLE tblAttendanceComment (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  AttRegId INT NOT NULL,
  Comment NVARCHAR(1000) NULL,
  CommentBy INT NULL,
  Comment_TimeStamp DATETIME NOT NULL
);

-- locked periods of a branch: the schedule, and attendance (Status 1 = locked)
CREATE TABLE tblScheduleLock (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Branch_Id INT NOT NULL,
  FromDate DATETIME NOT NULL,
  ToDate DATETIME NOT NULL
);

CREATE TABLE tblAttendanceLock (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Branch_Id INT NOT NULL,
  FromDate DATETIME NOT NULL,
  ToDate DATETIME NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

-- the days and hours an employee is available to work
CREATE TABLE tblEmpAvailability (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Emp_Id INT NOT NULL,
  DayName NVARCHAR(20) NOT NULL,
  InTime DATETIME NOT NULL,
  OutTime DATETIME NOT NULL
);

-- a branch's budget (KPI) of hours, cost and turnover for a period
CREATE TABLE tblBranchKPI (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Branch_Id INT NOT NULL,
  KPIHours DECIMAL(18,2) NOT NULL DEFAULT 0,
  KPICost DECIMAL(18,2) NOT NULL DEFAULT 0,
  TurnOver DECIMAL(18,2) NOT NULL DEFAULT 0,
  FromDate DATETIME NOT NULL,
  ToDate DATETIME NOT NULL
);

CREATE TABLE tblBudgetGlobalSetting (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  BudgetAction NVARCHAR(50) NOT NULL,
  BudgetType NVARCHAR(50) NOT NULL,
  BudgetDuration NVARCHAR(50) NOT NULL,
  TPercent DECIMAL(9,2) NOT NULL DEFAULT 0,
  Notification INT NOT NULL DEFAULT 0,
  CreatedBy INT NULL,
  CreatedOn DATETIME NULL
);
-- the scheduler reads the first row of the settings: the defaults
INSERT INTO tblBudgetGlobalSetting (BudgetAction, BudgetType, BudgetDuration, TPercent, Notification, CreatedOn)
VALUES ('Warn', 'Hours', 'Weekly', 0, 0, NOW());

DELIMITER //
-- Late/early status of a time record against its shift: 0 on time, 1 late, 3 early, 5 both (odd: not yet actioned); +1 once actioned
CREATE FUNCTION fnLateEarlyStatus(InTime DATETIME, OutTime DATETIME, StartTime DATETIME, EndTime DATETIME, ApproveStatus INT) RETURNS INT DETERMINISTIC
BEGIN
  DECLARE vStatus INT DEFAULT 0;
  IF StartTime IS NULL OR InTime IS NULL THEN RETURN 0; END IF;
  IF TIME(InTime) > TIME(StartTime) THEN SET vStatus = 1; END IF;
  IF OutTime IS NOT NULL AND TIME(OutTime) < TIME(EndTime) THEN SET vStatus = IF(vStatus = 1, 5, 3); END IF;
  RETURN IF(vStatus > 0 AND IFNULL(ApproveStatus, 0) <> 0, vStatus + 1, vStatus);
END //

-- ---------------------------------------------------------------- schedule (MySchedule)
CREATE PROCEDURE spGetBranchNightHoursFlag(IN pBranchId BIGINT)
BEGIN
  SELECT IFNULL((SELECT b.NightHoursFlag FROM tblBranch b WHERE b.Id = pBranchId), 0) AS NightHoursFlag;
END //

CREATE PROCEDURE spCheckScheduleLockStatus(IN vBranchId BIGINT, IN FromDate DATETIME, IN ToDate DATETIME, OUT Status INT)
BEGIN
  SET Status = IF(EXISTS (SELECT 1 FROM tblScheduleLock l WHERE l.Branch_Id = vBranchId
                          AND DATE(l.FromDate) <= DATE(ToDate) AND DATE(l.ToDate) >= DATE(FromDate)), 1, 0);
END //

CREATE PROCEDURE spGetBranchInfoById(IN BranchId BIGINT)
BEGIN
  SELECT b.Id, b.Branch_Name, b.Branch_Code FROM tblBranch b WHERE b.Id = BranchId;
END //

-- The scheduled shifts of a branch in a period: minutes (less the shift's break), cost at the job role's pay rate, the minutes inside
-- the night window (when the branch counts night hours) and their cost, and the cost with the employer's NI.
CREATE PROCEDURE GetBranchWeeklySchedule(IN pStartDate DATETIME, IN pEndDate DATETIME, IN pBranchNHFlag BIGINT, IN pBranchId BIGINT)
BEGIN
  DECLARE vNightFrom TIME DEFAULT '22:00';
  DECLARE vNightTo TIME DEFAULT '06:00';
  DECLARE vNIPercent DECIMAL(10,2) DEFAULT 0;
  SELECT TIME(p.NightFromHours), TIME(p.NightToHours) INTO vNightFrom, vNightTo FROM tblSystemParameter p ORDER BY p.ID LIMIT 1;
  SET vNIPercent = IFNULL((SELECT s.EmployerNIPercent FROM tblScheduleSetting s ORDER BY s.Id LIMIT 1), 0);
  SELECT IFNULL(SUM(x.Mins), 0) AS BranchSchTotalMinutes, IFNULL(ROUND(SUM(x.Mins * x.Rate / 60), 2), 0) AS BranchSchTotalCost,
         IFNULL(ROUND(SUM(x.Mins * x.Rate / 60) * (1 + vNIPercent / 100), 2), 0) AS BranchSchTotalCostWithNI,
         IFNULL(SUM(x.NightMins), 0) AS BranchSchTotalNightMin, IFNULL(ROUND(SUM(x.NightMins * x.Rate / 60), 2), 0) AS BranchSchTotalNightCost
  FROM (
    SELECT GREATEST(TIMESTAMPDIFF(MINUTE, t.InAt, t.OutAt) - t.BreakMinutes, 0) AS Mins, t.Rate,
           IF(pBranchNHFlag = 1,
              GREATEST(TIMESTAMPDIFF(MINUTE, GREATEST(t.InAt, TIMESTAMP(t.ShiftDate)), LEAST(t.OutAt, TIMESTAMP(t.ShiftDate, vNightTo))), 0)
              + GREATEST(TIMESTAMPDIFF(MINUTE, GREATEST(t.InAt, TIMESTAMP(t.ShiftDate, vNightFrom)),
                                       LEAST(t.OutAt, TIMESTAMP(t.ShiftDate + INTERVAL 1 DAY, vNightTo))), 0), 0) AS NightMins
    FROM (
      SELECT es.ShiftDate, TIMESTAMP(es.ShiftDate, TIME(s.StartTime)) AS InAt,
             TIMESTAMP(es.ShiftDate + INTERVAL es.PlusDay DAY, TIME(s.EndTime)) AS OutAt, s.BreakMinutes,
             IFNULL((SELECT r.PayRate FROM tblEmpJobRole r WHERE r.Emp_Id = es.EmpId
                     ORDER BY r.JobRole_Id = IFNULL(es.JobRoleId, 0) DESC, r.IsDefault DESC, r.Id LIMIT 1), 0) AS Rate
      FROM tblEmpShift es
      JOIN tblShift s ON s.ShiftId = es.ShiftId
      JOIN tblEmployee e ON e.Id = es.EmpId
      WHERE es.WeekOff = 0 AND IFNULL(es.BranchId, e.Branch_Id) = pBranchId
        AND es.ShiftDate BETWEEN DATE(pStartDate) AND DATE(pEndDate)
    ) t
  ) x;
END //

CREATE PROCEDURE GetBranchDailySchedule(IN pStartDate DATETIME, IN pEndDate DATETIME, IN pBranchNHFlag BIGINT, IN pBranchId BIGINT)
BEGIN
  CALL GetBranchWeeklySchedule(pStartDate, pEndDate, pBranchNHFlag, pBranchId);
END //

-- budget of a branch over a period: the KPI rows overlapping it
CREATE PROCEDURE spGetTotalBranchBudget(IN BranchId BIGINT, IN StartDate DATETIME, IN EndDate DATETIME)
BEGIN
  SELECT IFNULL(SUM(k.KPIHours) * 60, 0) AS BudgetMins, IFNULL(SUM(k.KPICost), 0) AS BudgetCost, IFNULL(SUM(k.TurnOver), 0) AS BudgetTurnOver
  FROM tblBranchKPI k
  WHERE k.Branch_Id = BranchId AND DATE(k.FromDate) <= DATE(EndDate) AND DATE(k.ToDate) >= DATE(StartDate);
END //

CREATE PROCEDURE spPopulateBudgetGlobalSettings()
BEGIN
  SELECT g.BudgetAction, g.BudgetType, g.BudgetDuration, g.CreatedBy, g.CreatedOn, g.TPercent, g.Notification
  FROM tblBudgetGlobalSetting g ORDER BY g.Id;
END //

-- the earliest start and latest end of the employees' availability (no row when nobody gave any)
CREATE PROCEDURE GetFirstInLastOutAvail()
BEGIN
  SELECT TIMESTAMP('1900-01-01', MIN(TIME(a.InTime))) AS FirstIn, TIMESTAMP('1900-01-01', MAX(TIME(a.OutTime))) AS LastOut
  FROM tblEmpAvailability a HAVING COUNT(*) > 0;
END //

CREATE PROCEDURE GetNightHoursInOut()
BEGIN
  SELECT p.NightFromHours AS NightIn, p.NightToHours AS NightOut FROM tblSystemParameter p ORDER BY p.ID LIMIT 1;
END //

-- ---------------------------------------------------------------- shifts and job roles of an employee
CREATE PROCEDURE spGetAllShiftsOfspecificEmp(IN StartDate DATETIME, IN EndDate DATETIME, IN EmpID BIGINT)
BEGIN
  SELECT es.Id AS id, es.EmpId AS Emp_Id, es.ShiftId AS Shift_Id, s.ShiftName,
         TIMESTAMP(es.ShiftDate, TIME(s.StartTime)) AS InTime, TIMESTAMP(es.ShiftDate, TIME(s.EndTime)) AS OutTime,
         es.PlusDay AS Plus_Day, es.ShiftDate AS Frm_Date, es.ShiftDate AS End_Date,
         IFNULL(es.JobRoleId, 0) AS JobRoleId, es.OverrideStatus
  FROM tblEmpShift es JOIN tblShift s ON s.ShiftId = es.ShiftId
  WHERE es.EmpId = EmpID AND es.WeekOff = 0 AND es.ShiftDate BETWEEN DATE(StartDate) AND DATE(EndDate)
  ORDER BY es.ShiftDate, s.StartTime;
END //

CREATE PROCEDURE spGetAllEmpShifts(IN Emp_Id BIGINT, IN StartDate DATETIME, IN EndDate DATETIME)
BEGIN
  CALL spGetAllShiftsOfspecificEmp(StartDate, EndDate, Emp_Id);
END //

CREATE PROCEDURE spGetEmployeeContract(IN EmpId BIGINT)
BEGIN
  SELECT IFNULL((SELECT e.ContractHours FROM tblEmployee e WHERE e.Id = EmpId), 0) AS ContractHours;
END //

-- the employee's job roles active in a period (PriFlag 0 = the main one, 1 = an additional one), with the role's settings
CREATE PROCEDURE spGetEmployeeJobRoles(IN vEmpId INT, IN vStartDate DATETIME, IN vEndDate DATETIME)
BEGIN
  SELECT r.Emp_Id AS Id, IFNULL(r.FromDate, IFNULL(e.DOJ, TIMESTAMP('1900-01-01'))) AS JRFromDate,
         IFNULL(r.ToDate, TIMESTAMP('9999-12-31')) AS JRToDate, IFNULL(r.PayRate, 0) AS PayRate, e.Pay_Pattern, e.Pay_Pattern_Id AS Pay_PatternID,
         IFNULL(r.FromDate, IFNULL(e.DOJ, TIMESTAMP('1900-01-01'))) AS PayFromDate, IFNULL(r.ToDate, TIMESTAMP('9999-12-31')) AS PayToDate,
         IF(IFNULL(r.PayRate, 0) > 0, 1, 0) AS ValidPay, r.JobRole_Id AS Designation_Id, j.JobRoleName AS RoleName,
         IF(r.IsDefault = 1, 0, 1) AS PriFlag, e.SchTotalAllow AS Sch_Total_Allow, j.IgnoreBreak, j.ExcludeSchedule, j.NightHrExclude,
         IFNULL((SELECT s.IsContractShow FROM tblScheduleSetting s ORDER BY s.Id LIMIT 1), 1) AS isContractShow
  FROM tblEmpJobRole r
  JOIN tblEmployee e ON e.Id = r.Emp_Id
  JOIN tblJobRole j ON j.Id = r.JobRole_Id
  WHERE r.Emp_Id = vEmpId AND (r.FromDate IS NULL OR DATE(r.FromDate) <= DATE(vEndDate))
    AND (r.ToDate IS NULL OR DATE(r.ToDate) >= DATE(vStartDate))
  ORDER BY r.IsDefault DESC, r.Id;
END //

-- the employee's additional job roles active in a period
CREATE PROCEDURE spGetMultiJobRoleInfoForShiftAtt(IN EmpId BIGINT, IN vStartDate DATETIME, IN vEndDate DATETIME)
BEGIN
  SELECT e.Pay_Pattern, IFNULL(r.PayRate, 0) AS PayRate, r.Emp_Id, r.JobRole_Id AS Designation_Id, j.JobRoleName AS RoleName,
         IFNULL(r.FromDate, IFNULL(e.DOJ, TIMESTAMP('1900-01-01'))) AS FromDate, IFNULL(r.ToDate, TIMESTAMP('9999-12-31')) AS ToDate, 1 AS PriFlag
  FROM tblEmpJobRole r
  JOIN tblEmployee e ON e.Id = r.Emp_Id
  JOIN tblJobRole j ON j.Id = r.JobRole_Id
  WHERE r.Emp_Id = EmpId AND r.IsDefault = 0 AND (r.FromDate IS NULL OR DATE(r.FromDate) <= DATE(vEndDate))
    AND (r.ToDate IS NULL OR DATE(r.ToDate) >= DATE(vStartDate))
  ORDER BY r.Id;
END //

CREATE PROCEDURE spGetMultiJobRoleInfoForDailyWeeklyattendance(IN EmpId BIGINT, IN vFromDate DATETIME, IN vToDate DATETIME)
BEGIN
  CALL spGetMultiJobRoleInfoForShiftAtt(EmpId, vFromDate, vToDate);
END //

CREATE PROCEDURE spCheckEmpAvailableNew(IN EmpId BIGINT, IN DayName NVARCHAR(50))
BEGIN
  SELECT a.Id, a.InTime, a.OutTime FROM tblEmpAvailability a WHERE a.Emp_Id = EmpId AND a.DayName = DayName;
END //

-- KPI rows of the branches in BranchXML (<Branch><id>..</id></Branch>) covering a day
CREATE PROCEDURE spGetBranchKPITableDaily(IN BranchXML NVARCHAR(4000), IN FromDate DATETIME)
BEGIN
  SELECT k.Id AS id, k.Branch_Id, k.KPIHours, k.KPICost, k.FromDate, k.ToDate
  FROM tblBranchKPI k
  WHERE FIND_IN_SET(k.Branch_Id, REPLACE(TRIM(ExtractValue(BranchXML, '//id')), ' ', ',')) > 0
    AND DATE(FromDate) BETWEEN DATE(k.FromDate) AND DATE(k.ToDate);
END //

CREATE PROCEDURE spGetJobRoleNameFromId(IN vJRId BIGINT)
BEGIN
  SELECT IFNULL((SELECT j.JobRoleName FROM tblJobRole j WHERE j.Id = vJRId), '') AS JobRoleName;
END //

CREATE PROCEDURE spGetShiftInfoByJobRole(IN EmpId BIGINT, IN `Date` DATETIME, IN ShiftId BIGINT)
BEGIN
  SELECT es.EmpId AS Emp_Id, IFNULL(es.JobRoleId, 0) AS JobRoleId, IFNULL(j.JobRoleName, '') AS RoleName
  FROM tblEmpShift es LEFT JOIN tblJobRole j ON j.Id = es.JobRoleId
  WHERE es.EmpId = EmpId AND es.ShiftDate = DATE(`Date`) AND es.ShiftId = ShiftId;
END //

CREATE PROCEDURE spGetJobRoleEmpIdShId(IN EmpId NVARCHAR(20), IN ShiftId NVARCHAR(20), IN ShiftDate NVARCHAR(10))
BEGIN
  SELECT IFNULL(es.JobRoleId, 0) AS JobRoleId, IFNULL(j.IgnoreBreak, 0) AS IgnoreBreak
  FROM tblEmpShift es LEFT JOIN tblJobRole j ON j.Id = es.JobRoleId
  WHERE es.EmpId = EmpId AND es.ShiftId = ShiftId AND es.ShiftDate = DATE(ShiftDate);
END //

-- ---------------------------------------------------------------- daily and weekly attendance
CREATE PROCEDURE spGetRoleFunctionAccess(IN vRoleId BIGINT, IN vFunctionId BIGINT)
BEGIN
  SELECT a.Access, a.cAdd, a.Edit, a.cDelete, a.Role_Id AS RoleId, a.FunctionId
  FROM tblRoleAcl a WHERE a.Role_Id = vRoleId AND a.FunctionId = vFunctionId;
END //

CREATE PROCEDURE spGetAllAttendanceComment()
BEGIN
  SELECT c.AttRegId AS AttId, c.Comment AS Commect, IFNULL(e.FirstName, '') AS First_Name, IFNULL(e.LastName, '') AS Last_Name, c.Comment_TimeStamp
  FROM tblAttendanceComment c LEFT JOIN tblEmployee e ON e.Id = c.CommentBy
  ORDER BY c.AttRegId, c.Comment_TimeStamp;
END //

-- Active employees of a branch for a day's attendance, a page after LastRecId; only the job roles in JobRoleXML when it names any.
CREATE PROCEDURE spGetJobRoleWiseEmployeeForDAMix_Mob(IN `Limit` INT, IN LastRecId BIGINT, IN BranchId BIGINT, IN AttDate DATETIME,
  IN SearchString NVARCHAR(50), IN OrderCol NVARCHAR(50), IN vViewSts TINYINT, IN JobRoleXML NVARCHAR(4000))
BEGIN
  DECLARE vRoles NVARCHAR(4000) DEFAULT REPLACE(TRIM(ExtractValue(IFNULL(JobRoleXML, ''), '//id')), ' ', ',');
  SELECT e.Id AS ID, e.Id AS EmpId, e.FirstName, e.LastName, e.Emp_Code AS EmpCode,
         CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) AS EmpName, IFNULL(e.Branch_Id, 0) AS BranchId,
         b.Branch_Name AS BranchName, b.Branch_Code AS BranchCode, IFNULL(e.DOJ, TIMESTAMP('1900-01-01')) AS JoiningDate,
         e.ImageName AS Photo, IFNULL(e.Designation_Id, 0) AS DesignationId, j.JobRoleName AS Designation, e.Dept_Id AS DeptId, d.Department AS DeptName
  FROM tblEmployee e
  LEFT JOIN tblBranch b ON b.Id = e.Branch_Id
  LEFT JOIN tblJobRole j ON j.Id = e.Designation_Id
  LEFT JOIN tblDepartment d ON d.Id = e.Dept_Id
  WHERE e.Branch_Id = BranchId AND e.Id > IFNULL(LastRecId, 0) AND e.Status <> 0
    AND (e.DOJ IS NULL OR DATE(e.DOJ) <= DATE(AttDate))
    AND (vRoles = '' OR FIND_IN_SET(e.Designation_Id, vRoles) > 0)
    AND (IFNULL(SearchString, '') = '' OR CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) LIKE CONCAT('%', SearchString, '%')
         OR e.Emp_Code LIKE CONCAT('%', SearchString, '%'))
  ORDER BY e.Id
  LIMIT `Limit`;
END //

CREATE PROCEDURE spGetDailyAttendanceXMLUsingEmpId(IN `Limit` INT, IN vEmpId BIGINT, IN BranchId BIGINT, IN AttDate DATETIME,
  IN OrderCol NVARCHAR(50), IN vViewSts TINYINT, IN JobRoleXML NVARCHAR(4000))
BEGIN
  SELECT e.Id AS ID, e.Id AS EmpId, e.FirstName, e.LastName, e.Emp_Code AS EmpCode,
         CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) AS EmpName, IFNULL(e.Branch_Id, 0) AS BranchId,
         b.Branch_Name AS BranchName, b.Branch_Code AS BranchCode, IFNULL(e.DOJ, TIMESTAMP('1900-01-01')) AS JoiningDate,
         e.ImageName AS Photo, IFNULL(e.Designation_Id, 0) AS DesignationId, j.JobRoleName AS Designation, e.Dept_Id AS DeptId, d.Department AS DeptName
  FROM tblEmployee e
  LEFT JOIN tblBranch b ON b.Id = e.Branch_Id
  LEFT JOIN tblJobRole j ON j.Id = e.Designation_Id
  LEFT JOIN tblDepartment d ON d.Id = e.Dept_Id
  WHERE e.Id = vEmpId AND (IFNULL(BranchId, 0) = 0 OR e.Branch_Id = BranchId)
  LIMIT `Limit`;
END //

-- an employee with the job role held on each part of a week (the main designation when no job role is dated)
CREATE PROCEDURE spGetDetailForWeek(IN vEmpId BIGINT, IN vFromDate DATETIME, IN vToDate DATETIME)
BEGIN
  SELECT e.Id AS Emp_Id, e.FirstName, e.LastName, e.Emp_Code, IFNULL(e.Branch_Id, 0) AS Branch_Id, b.Branch_Code, b.Branch_Name,
         IFNULL((SELECT d.DUID FROM tblEmpBioDetails d WHERE d.Emp_Id = e.Id ORDER BY d.Id DESC LIMIT 1), 0) AS DUID,
         IFNULL(e.Dept_Id, 0) AS Dept_Id, dp.Department, IFNULL(r.JobRole_Id, IFNULL(e.Designation_Id, 0)) AS Designation_Id,
         IFNULL(j.JobRoleName, '') AS RoleName, e.ImageName, IFNULL(e.DOJ, TIMESTAMP('1900-01-01')) AS DOJ,
         GREATEST(IFNULL(r.FromDate, vFromDate), vFromDate) AS FromDate, LEAST(IFNULL(r.ToDate, vToDate), vToDate) AS ToDate
  FROM tblEmployee e
  LEFT JOIN tblBranch b ON b.Id = e.Branch_Id
  LEFT JOIN tblDepartment dp ON dp.Id = e.Dept_Id
  LEFT JOIN tblEmpJobRole r ON r.Emp_Id = e.Id AND (r.FromDate IS NOT NULL OR r.IsDefault = 1)
    AND (r.FromDate IS NULL OR DATE(r.FromDate) <= DATE(vToDate)) AND (r.ToDate IS NULL OR DATE(r.ToDate) >= DATE(vFromDate))
  LEFT JOIN tblJobRole j ON j.Id = IFNULL(r.JobRole_Id, e.Designation_Id)
  WHERE e.Id = vEmpId
  ORDER BY FromDate;
END //

-- Time records (attendance register rows) of the employees in EmpID (<Emp><id>..</id></Emp>) in a period, with their shift;
-- Defaulter 1 = a punch is missing.
CREATE PROCEDURE spGetEmpTRData(IN FromDate DATETIME, IN ToDate DATETIME, IN EmpID NVARCHAR(8000))
BEGIN
  SELECT a.Branch_Id, a.AttRegId AS id, a.Emp_Id AS Employee_id, a.AttRegId AS AttReg_Id, a.Attendance_Date AS `Date`,
         IFNULL(a.InTime, TIMESTAMP('1900-01-01')) AS InTime, IFNULL(a.OutTime, TIMESTAMP('1900-01-01')) AS OutTime,
         IF(a.InTime IS NULL OR a.OutTime IS NULL, 1, 0) AS Defaulter, IFNULL(a.Shift_Id, 0) AS Shift_id,
         s.StartTime AS sInTime, s.EndTime AS sOutTime, IFNULL(es.PlusDay, 0) AS PlusDay, NULL AS Remark
  FROM tblAttendanceRegister a
  LEFT JOIN tblShift s ON s.ShiftId = a.Shift_Id
  LEFT JOIN tblEmpShift es ON es.Id = (SELECT x.Id FROM tblEmpShift x WHERE x.EmpId = a.Emp_Id AND x.ShiftId = a.Shift_Id
                                       AND x.ShiftDate = DATE(a.Attendance_Date) LIMIT 1)
  WHERE FIND_IN_SET(a.Emp_Id, REPLACE(TRIM(ExtractValue(EmpID, '//id')), ' ', ',')) > 0
    AND DATE(a.Attendance_Date) BETWEEN DATE(FromDate) AND DATE(ToDate)
  ORDER BY a.Emp_Id, a.Attendance_Date, a.InTime;
END //

-- the same for the rows in AttRegIds (<AttReg><id>..</id></AttReg>)
CREATE PROCEDURE spGetEmpTRAttData(IN FromDate DATETIME, IN ToDate DATETIME, IN AttRegIds NVARCHAR(8000))
BEGIN
  SELECT a.Branch_Id, a.AttRegId AS id, a.Emp_Id AS Employee_id, a.AttRegId AS AttReg_Id, a.Attendance_Date AS `Date`,
         IFNULL(a.InTime, TIMESTAMP('1900-01-01')) AS InTime, IFNULL(a.OutTime, TIMESTAMP('1900-01-01')) AS OutTime,
         IF(a.InTime IS NULL OR a.OutTime IS NULL, 1, 0) AS Defaulter, IFNULL(a.Shift_Id, 0) AS Shift_id,
         s.StartTime AS sInTime, s.EndTime AS sOutTime, IFNULL(es.PlusDay, 0) AS PlusDay, NULL AS Remark
  FROM tblAttendanceRegister a
  LEFT JOIN tblShift s ON s.ShiftId = a.Shift_Id
  LEFT JOIN tblEmpShift es ON es.Id = (SELECT x.Id FROM tblEmpShift x WHERE x.EmpId = a.Emp_Id AND x.ShiftId = a.Shift_Id
                                       AND x.ShiftDate = DATE(a.Attendance_Date) LIMIT 1)
  WHERE FIND_IN_SET(a.AttRegId, REPLACE(TRIM(ExtractValue(AttRegIds, '//id')), ' ', ',')) > 0
    AND DATE(a.Attendance_Date) BETWEEN DATE(FromDate) AND DATE(ToDate)
  ORDER BY a.Emp_Id, a.Attendance_Date, a.InTime;
END //

-- Time records worked on a shift, of the employees in EmpID; RInTime/ROutTime are the punches counted, Approved the manager's action,
-- ChangeStatus_Id 1 = entered by hand.
CREATE PROCEDURE spGetEmpShiftTimeRecordData(IN FromDate DATETIME, IN ToDate DATETIME, IN EmpID NVARCHAR(8000))
BEGIN
  SELECT a.Branch_Id, a.InTime AS RInTime, a.OutTime AS ROutTime, a.AttRegId AS id, a.Emp_Id AS EmployeeId, a.AttRegId AS AttRegId,
         a.Attendance_Date AS `date`, IFNULL(a.InTime, TIMESTAMP('1900-01-01')) AS InTime, IFNULL(a.OutTime, TIMESTAMP('1900-01-01')) AS OutTime,
         IF(a.InTime IS NULL OR a.OutTime IS NULL, 1, 0) AS Defaulter, a.ApproveStatus AS Approved,
         IF(a.InTime IS NULL OR a.OutTime IS NULL, 0, 1) AS Valid_Entry, IF(a.Processed = 1, 0, 1) AS ChangeStatus_Id,
         a.Shift_Id AS ShiftId, s.StartTime AS sInTime, s.EndTime AS sOutTime, IFNULL(es.PlusDay, 0) AS PlusDay, NULL AS Remark, s.ShiftName
  FROM tblAttendanceRegister a
  JOIN tblShift s ON s.ShiftId = a.Shift_Id
  LEFT JOIN tblEmpShift es ON es.Id = (SELECT x.Id FROM tblEmpShift x WHERE x.EmpId = a.Emp_Id AND x.ShiftId = a.Shift_Id
                                       AND x.ShiftDate = DATE(a.Attendance_Date) LIMIT 1)
  WHERE FIND_IN_SET(a.Emp_Id, REPLACE(TRIM(ExtractValue(EmpID, '//id')), ' ', ',')) > 0
    AND DATE(a.Attendance_Date) BETWEEN DATE(FromDate) AND DATE(ToDate)
  ORDER BY a.Emp_Id, a.Attendance_Date, a.InTime;
END //

CREATE PROCEDURE spGetEmpShiftTimeRecordDataForWeekly(IN FromDate DATETIME, IN ToDate DATETIME, IN EmpID BIGINT)
BEGIN
  CALL spGetEmpShiftTimeRecordData(FromDate, ToDate, CONCAT('<Emp><id>', EmpID, '</id></Emp>'));
END //

-- register rows with a punch missing, of the employees in EmpIDs
CREATE PROCEDURE spRptAttRegTRDefaulterEmpXML(IN FromDate DATETIME, IN ToDate DATETIME, IN EmpIDs NVARCHAR(8000))
BEGIN
  SELECT a.Emp_Id AS Employee_ID, a.AttRegId AS id, a.Attendance_Date,
         CASE a.AttStatus WHEN 'P' THEN 1 WHEN 'A' THEN 2 WHEN 'WO' THEN 3 WHEN 'H' THEN 4 WHEN 'L' THEN 5 WHEN 'POH' THEN 6 ELSE 2 END AS AttStatus,
         IFNULL(a.Branch_Id, 0) AS Branch_Id
  FROM tblAttendanceRegister a
  WHERE FIND_IN_SET(a.Emp_Id, REPLACE(TRIM(ExtractValue(EmpIDs, '//id')), ' ', ',')) > 0
    AND DATE(a.Attendance_Date) BETWEEN DATE(FromDate) AND DATE(ToDate) AND a.AttStatus IN ('P', 'POH')
    AND (a.InTime IS NULL OR a.OutTime IS NULL)
  ORDER BY a.Emp_Id, a.Attendance_Date;
END //

CREATE PROCEDURE spGetEmpAttRegData(IN EmpId BIGINT, IN FromDate DATETIME, IN ToDate DATETIME)
BEGIN
  SELECT a.Emp_Id, e.FirstName, e.LastName, e.Emp_Code AS Reference, IFNULL(e.Dept_Id, 0) AS Department_Id, d.Department,
         a.AttRegId, a.Attendance_Date,
         CASE a.AttStatus WHEN 'P' THEN 1 WHEN 'A' THEN 2 WHEN 'WO' THEN 3 WHEN 'H' THEN 4 WHEN 'L' THEN 5 WHEN 'POH' THEN 6 ELSE 2 END AS AttStatus,
         fnLateEarlyStatus(a.InTime, a.OutTime, s.StartTime, s.EndTime, a.ApproveStatus) AS Late_Early_Status
  FROM tblAttendanceRegister a
  JOIN tblEmployee e ON e.Id = a.Emp_Id
  LEFT JOIN tblDepartment d ON d.Id = e.Dept_Id
  LEFT JOIN tblShift s ON s.ShiftId = a.Shift_Id
  WHERE a.Emp_Id = EmpId AND DATE(a.Attendance_Date) BETWEEN DATE(FromDate) AND DATE(ToDate)
  ORDER BY a.Attendance_Date, a.InTime;
END //

CREATE PROCEDURE spGetEmployeeTimeRecord(IN EmpId BIGINT, IN FromDate DATETIME, IN ToDate DATETIME)
BEGIN
  SELECT a.Emp_Id, a.AttRegId AS id, a.AttRegId AS AttReg_Id, IFNULL(a.Shift_Id, 0) AS Shift_id, a.Attendance_Date AS `Date`,
         IFNULL(a.InTime, TIMESTAMP('1900-01-01')) AS InTime, IFNULL(a.OutTime, TIMESTAMP('1900-01-01')) AS OutTime,
         NULL AS Remark, IFNULL(a.Branch_Id, 0) AS Branch_Id
  FROM tblAttendanceRegister a
  WHERE a.Emp_Id = EmpId AND DATE(a.Attendance_Date) BETWEEN DATE(FromDate) AND DATE(ToDate)
  ORDER BY a.InTime;
END //

CREATE PROCEDURE spGetBrTRByShTr(IN ShTrId NVARCHAR(20))
BEGIN
  SELECT br.Id AS Break_id, br.BreakOut, br.BreakIn FROM tblBreakRecord br WHERE br.AttRegId = ShTrId ORDER BY br.BreakOut;
END //

CREATE PROCEDURE spCheckAttLockStatus(IN vBranchId BIGINT, IN FromDate DATETIME, IN ToDate DATETIME, IN vStatus TINYINT)
BEGIN
  SELECT l.Id FROM tblAttendanceLock l
  WHERE l.Branch_Id = vBranchId AND l.Status = vStatus AND DATE(l.FromDate) <= DATE(ToDate) AND DATE(l.ToDate) >= DATE(FromDate);
END //

-- the late/early status of a time record once its late/early action is known
CREATE PROCEDURE spGetStatusFromLateEarlyAction(IN vLoggedinId BIGINT, IN vATTRId BIGINT)
BEGIN
  SELECT fnLateEarlyStatus(a.InTime, a.OutTime, s.StartTime, s.EndTime, a.ApproveStatus) AS Status
  FROM tblAttendanceRegister a LEFT JOIN tblShift s ON s.ShiftId = a.Shift_Id
  WHERE a.AttRegId = vATTRId;
END //

CREATE PROCEDURE spGetChangeEmpCodeByEmpId(IN vEmpId BIGINT)
BEGIN
  SELECT IFNULL((SELECT c.New_Emp_Code FROM tblEmpDeActiveChangeLog c WHERE c.EmpId = vEmpId ORDER BY c.Id DESC LIMIT 1),
                (SELECT e.Emp_Code FROM tblEmployee e WHERE e.Id = vEmpId)) AS EmpCode;
END //

CREATE PROCEDURE spGetDOBUsingEmpId(IN vEmpId BIGINT)
BEGIN
  SELECT IFNULL((SELECT e.DOB FROM tblEmployee e WHERE e.Id = vEmpId), TIMESTAMP('1900-01-01')) AS DOB;
END //

-- ---------------------------------------------------------------- transfers
CREATE PROCEDURE spIsEmpTransfer(IN vEmpId BIGINT)
BEGIN
  SELECT t.Id FROM tblEmpTransfer t WHERE t.Emp_Id = vEmpId;
END //

-- the first transfer of an employee on or after a day: the branch left then
CREATE PROCEDURE spGetTransferEmpDetail(IN vEmpId BIGINT, IN vFromDate DATETIME)
BEGIN
  SELECT t.Emp_Id AS EmpId, t.TransferDate AS Transfer_Date, IFNULL(t.Old_BranchId, 0) AS Old_BranchId
  FROM tblEmpTransfer t WHERE t.Emp_Id = vEmpId AND DATE(t.TransferDate) >= DATE(vFromDate)
  ORDER BY t.TransferDate, t.Id LIMIT 1;
END //

CREATE PROCEDURE spGetEmployeeTransferDetails(IN EmpId BIGINT)
BEGIN
  SELECT t.Id AS ID, t.TransferDate AS Transfer_Date, ob.Branch_Name AS OldBranch, nb.Branch_Name AS NewBranch,
         t.Old_DUID AS OldDUID, t.New_DUID AS DUID, IFNULL(u.UserName, '') AS Username,
         IFNULL(t.ApprovedOn, '1900-01-01') AS RequsetDate, t.New_BranchId, IFNULL(t.ApprovedOn, t.TransferDate) AS RequestCompleted,
         IFNULL(t.ApprovedOn, t.TransferDate) AS DeviceRequest
  FROM tblEmpTransfer t
  LEFT JOIN tblBranch ob ON ob.Id = t.Old_BranchId
  LEFT JOIN tblBranch nb ON nb.Id = t.New_BranchId
  LEFT JOIN tblUser u ON u.UserId = t.TransferBy
  WHERE t.Emp_Id = EmpId
  ORDER BY t.TransferDate DESC, t.Id DESC;
END //

-- ---------------------------------------------------------------- employees' attendance hours, by branch (pages of Limit)
CREATE PROCEDURE spGetAttendanceHoursEmpMixPage(IN vBranchId INT, IN JobRoleXML NVARCHAR(4000), IN vLimit INT, IN vStartDate DATETIME,
  IN vEndDate DATETIME, IN vEmpId BIGINT, IN vSearchString NVARCHAR(50))
BEGIN
  DECLARE vRoles NVARCHAR(4000) DEFAULT REPLACE(TRIM(ExtractValue(IFNULL(JobRoleXML, ''), '//id')), ' ', ',');
  SELECT e.Id, e.FirstName, e.LastName, e.Emp_Code, IFNULL(e.Branch_Id, 0) AS BranchId, b.Branch_Name, IFNULL(b.Region_Id, 0) AS Region_Id,
         rg.Region AS RegionName, b.Branch_Code, e.DOJ, e.ImageName, j.JobRoleName AS RoleName, IFNULL(e.Designation_Id, 0) AS Designation_Id,
         d.Department, IFNULL(e.Dept_Id, 0) AS DepartmentId
  FROM tblEmployee e
  LEFT JOIN tblBranch b ON b.Id = e.Branch_Id
  LEFT JOIN tblBranchRegion rg ON rg.Id = b.Region_Id
  LEFT JOIN tblJobRole j ON j.Id = e.Designation_Id
  LEFT JOIN tblDepartment d ON d.Id = e.Dept_Id
  WHERE (IFNULL(vBranchId, 0) = 0 OR e.Branch_Id = vBranchId) AND e.Id > IFNULL(vEmpId, 0)
    AND (e.DOJ IS NULL OR DATE(e.DOJ) <= DATE(vEndDate)) AND (e.Status <> 0 OR DATE(e.DOL) >= DATE(vStartDate))
    AND (vRoles = '' OR FIND_IN_SET(e.Designation_Id, vRoles) > 0)
    AND (IFNULL(vSearchString, '') = '' OR CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) LIKE CONCAT('%', vSearchString, '%')
         OR e.Emp_Code LIKE CONCAT('%', vSearchString, '%'))
  ORDER BY e.Id
  LIMIT vLimit;
END //

CREATE PROCEDURE spGetFirstAttendanceHoursEmpMix_Mob(IN vBranchId INT, IN JobRoleXML NVARCHAR(4000), IN vLimit INT, IN vStartDate DATETIME, IN vEndDate DATETIME)
BEGIN
  CALL spGetAttendanceHoursEmpMixPage(vBranchId, JobRoleXML, vLimit, vStartDate, vEndDate, 0, '');
END //

CREATE PROCEDURE spGetNextAttendanceHoursEmpMix_Mob(IN vBranchId INT, IN JobRoleXML NVARCHAR(4000), IN vLimit INT, IN vStartDate DATETIME,
  IN vEndDate DATETIME, IN vEmpId BIGINT)
BEGIN
  CALL spGetAttendanceHoursEmpMixPage(vBranchId, JobRoleXML, vLimit, vStartDate, vEndDate, vEmpId, '');
END //

CREATE PROCEDURE spGetSearchFirstAttendanceHoursEmpMix_Mob(IN vBranchId INT, IN JobRoleXML NVARCHAR(4000), IN vLimit INT, IN vStartDate DATETIME,
  IN vEndDate DATETIME, IN vSearchString NVARCHAR(50))
BEGIN
  CALL spGetAttendanceHoursEmpMixPage(vBranchId, JobRoleXML, vLimit, vStartDate, vEndDate, 0, vSearchString);
END //

CREATE PROCEDURE spGetSearchNextAttendanceHoursEmpMix_Mob(IN vBranchId INT, IN JobRoleXML NVARCHAR(4000), IN vLimit INT, IN vStartDate DATETIME,
  IN vEndDate DATETIME, IN vEmpId BIGINT, IN vSearchString NVARCHAR(50))
BEGIN
  CALL spGetAttendanceHoursEmpMixPage(vBranchId, JobRoleXML, vLimit, vStartDate, vEndDate, vEmpId, vSearchString);
END //

-- ---------------------------------------------------------------- menus and branches
-- the modules in which a role may open at least one function
CREATE PROCEDURE spGetAclFIXModules(IN vRoleId BIGINT)
BEGIN
  SELECT m.ModuleId, m.ModuleName AS Name
  FROM tblModule m
  WHERE EXISTS (SELECT 1 FROM tblFunction f JOIN tblRoleAcl a ON a.FunctionId = f.FunctionId
                WHERE f.ModuleId = m.ModuleId AND a.Role_Id = vRoleId AND a.Access = 1)
  ORDER BY m.SortOrder, m.ModuleId;
END //

CREATE PROCEDURE spGetBranchOfEmployee(IN vEmpId BIGINT)
BEGIN
  SELECT IFNULL((SELECT e.Branch_Id FROM tblEmployee e WHERE e.Id = vEmpId), 0) AS Branch_Id;
END //

-- ---------------------------------------------------------------- employee details
CREATE PROCEDURE spGetEmpContractDetails(IN EmpId BIGINT)
BEGIN
  SELECT w.ContractId AS OldContract_Id, w.ContractName AS Description, w.ContractFrom AS FromDate, e.ContractHours AS Hours
  FROM tblEmpWorkInfo w JOIN tblEmployee e ON e.Id = w.Emp_Id
  WHERE w.Emp_Id = EmpId AND w.ContractFrom IS NOT NULL;
END //

CREATE PROCEDURE spGetEmpDOJDOL(IN vEmpId BIGINT)
BEGIN
  SELECT IFNULL(e.DOJ, TIMESTAMP('1900-01-01')) AS DOJ, e.DOL FROM tblEmployee e WHERE e.Id = vEmpId;
END //

-- passport and visa, with the latest right-to-work check (ECS)
CREATE PROCEDURE spGetEmpPassVisaInfo(IN EmpId BIGINT)
BEGIN
  SELECT i.Id, i.Emp_Id, IFNULL(i.VisaType, '') AS VisaType, IFNULL(i.VisaExpireDate, TIMESTAMP('1900-01-01')) AS VisaExpiryDate,
         IFNULL(i.PassExpireDate, TIMESTAMP('1900-01-01')) AS PassportExpiryDate, IFNULL(i.PassNo, '') AS PassportNumber,
         IFNULL(i.IssueCountry, '') AS IssuingCountry, IFNULL(i.IssueCountry, '') AS CountryName,
         IFNULL(i.VisaIssueDate, TIMESTAMP('1900-01-01')) AS VisaIssueDate, IFNULL(i.PassIssueDate, TIMESTAMP('1900-01-01')) AS PassportIssueDate,
         IFNULL(i.VisaNum, '') AS VisaNumber, IFNULL(c.CheckType, 0) AS ECSStatus, IFNULL(c.DOC, TIMESTAMP('1900-01-01')) AS ECSDate
  FROM tblEmpImmigration i
  LEFT JOIN tblEmpCompliance c ON c.Id = (SELECT x.Id FROM tblEmpCompliance x WHERE x.Emp_Id = i.Emp_Id ORDER BY x.Id DESC LIMIT 1)
  WHERE i.Emp_Id = EmpId
  ORDER BY i.Id DESC LIMIT 1;
END //

CREATE PROCEDURE spGetEmpPayDetailInfo(IN EmpId BIGINT)
BEGIN
  SELECT e.Id, e.Id AS Emp_Id, e.Pay_Pattern, IFNULL(p.NINumber, '') AS NINumber, IFNULL(w.OTStatus, 0) AS OTStatus,
         IFNULL(w.OTPayRate, -1) AS OTPayRate, IFNULL(w.WeekEnd_PayRate, -1) AS WeekEnd_PayRate, IFNULL(w.Holiday_PayRate, -1) AS Holiday_PayRate,
         IFNULL(w.PayrollNo, '') AS PayrollNo
  FROM tblEmployee e
  LEFT JOIN tblEmpWorkInfo w ON w.Emp_Id = e.Id
  LEFT JOIN tblEmpPayrollDetail p ON p.EmpId = e.Id
  WHERE e.Id = EmpId;
END //

-- employment type; FullPartTime 1 = full time, 0 = part time (by the type's name)
CREATE PROCEDURE spGetEmpType(IN EmpId BIGINT)
BEGIN
  SELECT w.Emp_Id AS EmpId, w.TypeId, IFNULL(w.TypeName, '') AS `Type`, IF(w.TypeName LIKE 'Part%', 0, 1) AS FullPartTime
  FROM tblEmpWorkInfo w WHERE w.Emp_Id = EmpId;
END //

-- right to work: the citizenship status and the documents held (DetailsType 1 birth certificate, 2 naturalisation,
-- 3 leave to remain indefinitely, 4 a second identity document)
CREATE PROCEDURE spGetEmpWorkPermit(IN EmpId BIGINT)
BEGIN
  SELECT i.Emp_Id, i.WorkPermit, i.CitizenshipStatus AS CitizenshipStatusID,
         CASE i.CitizenshipStatus WHEN 1 THEN 'British citizen' WHEN 2 THEN 'EEA national' WHEN 3 THEN 'Other' ELSE '' END AS CitizenshipStatusName,
         IF(EXISTS (SELECT 1 FROM tblEmpWorkPermitDetails w WHERE w.Emp_Id = i.Emp_Id AND w.DetailsType = 1), 1, 0) AS BirthCertificate,
         IF(EXISTS (SELECT 1 FROM tblEmpWorkPermitDetails w WHERE w.Emp_Id = i.Emp_Id AND w.DetailsType = 2), 1, 0) AS Naturalization,
         IF(EXISTS (SELECT 1 FROM tblEmpWorkPermitDetails w WHERE w.Emp_Id = i.Emp_Id AND w.DetailsType = 3), 1, 0) AS Indefinitely,
         IFNULL((SELECT w.DocNo FROM tblEmpWorkPermitDetails w WHERE w.Emp_Id = i.Emp_Id AND w.DetailsType IN (1, 2, 3) ORDER BY w.Id LIMIT 1), '') AS Details,
         IF(EXISTS (SELECT 1 FROM tblEmpWorkPermitDetails w WHERE w.Emp_Id = i.Emp_Id AND w.DetailsType = 4), 1, 0) AS ID2,
         IFNULL((SELECT w.DocNo FROM tblEmpWorkPermitDetails w WHERE w.Emp_Id = i.Emp_Id AND w.DetailsType = 4 ORDER BY w.Id LIMIT 1), '') AS ID2Details
  FROM tblEmpImmigration i WHERE i.Emp_Id = EmpId
  ORDER BY i.Id DESC LIMIT 1;
END //

-- the employee's job roles (designations) with their department, start and pay
CREATE PROCEDURE spgetEmpDesignationInfo(IN EmpId BIGINT)
BEGIN
  SELECT r.Id, r.Emp_Id, r.JobRole_Id AS Designation_Id, IFNULL(e.Dept_Id, 0) AS Dept_Id, j.JobRoleName AS RoleName, d.Department,
         IFNULL(r.FromDate, IFNULL(e.DOJ, TIMESTAMP('1900-01-01'))) AS FromDate, IFNULL(r.PayRate, 0) AS PayRate, e.Pay_Pattern
  FROM tblEmpJobRole r
  JOIN tblEmployee e ON e.Id = r.Emp_Id
  JOIN tblJobRole j ON j.Id = r.JobRole_Id
  LEFT JOIN tblDepartment d ON d.Id = e.Dept_Id
  WHERE r.Emp_Id = EmpId
  ORDER BY r.IsDefault DESC, r.Id;
END //

-- bank details (SocRollNo, AccType and PayMethod are not kept: empty)
CREATE PROCEDURE T_spGetEmpBankMasterByID(IN EmpID BIGINT)
BEGIN
  SELECT e.Id AS EmpID, IFNULL(w.BankName, '') AS BankName, IFNULL(p.AccountName, '') AS AccountName, IFNULL(p.AccountNo, '') AS AccountNo,
         IFNULL(p.SortCode, '') AS SortCode, IFNULL(w.BankAddress, '') AS BankAddress, '' AS SocRollNo, '' AS AccType, '' AS PayMethod
  FROM tblEmployee e
  LEFT JOIN tblEmpWorkInfo w ON w.Emp_Id = e.Id
  LEFT JOIN tblEmpPayrollDetail p ON p.EmpId = e.Id
  WHERE e.Id = EmpID AND (w.Emp_Id IS NOT NULL OR p.EmpId IS NOT NULL);
END //

-- ---------------------------------------------------------------- payroll
-- payroll submissions of an employee for a period (pFlag 1 = adjustments)
CREATE PROCEDURE spGetEmpProcessStatus(IN pEmpId BIGINT, IN pPeriodId INT, IN pFlag INT)
BEGIN
  SELECT COUNT(*) AS Status FROM tblPayrollSubmission s
  WHERE s.Emp_Id = pEmpId AND s.Period_Id = pPeriodId AND s.IsAdjust = IFNULL(pFlag, 0);
END //

CREATE PROCEDURE spGetIdFromElement(IN pElement NVARCHAR(100))
BEGIN
  SELECT IFNULL((SELECT p.Id FROM tblPayElement p WHERE p.Element = pElement AND p.Status = 1 ORDER BY p.Id LIMIT 1), 0) AS Id;
END //

-- employer NI thresholds in force during a period, with the employer's NI rate of the schedule settings
CREATE PROCEDURE spGetNICalculationsPeriodWise(IN vStartDate DATETIME, IN vEndDate DATETIME)
BEGIN
  SELECT l.Id, l.ST AS NIThreshold, IFNULL((SELECT s.EmployerNIPercent FROM tblScheduleSetting s ORDER BY s.Id LIMIT 1), 0) AS NIPercent,
         l.FromDate AS EffectiveFrom, l.ToDate, l.Status
  FROM tblNIEarningLimit l
  WHERE DATE(l.FromDate) <= DATE(vEndDate) AND DATE(l.ToDate) >= DATE(vStartDate)
  ORDER BY l.FromDate;
END //

-- pay frequency (its id or name), tax code and NI number of an employee
CREATE PROCEDURE spUpdateEmpPayDetails_Payroll(IN EmpId BIGINT, IN PayFreq NVARCHAR(50), IN taxcode NVARCHAR(20), IN NINO NVARCHAR(20), IN UserId BIGINT)
BEGIN
  DECLARE vFreq INT;
  SET vFreq = IFNULL((SELECT f.PayFreqId FROM tblPayFrequency f WHERE f.FreqName = PayFreq OR CAST(f.PayFreqId AS CHAR) = PayFreq LIMIT 1), 1);
  INSERT INTO tblEmpPayrollDetail (EmpId, PayFreq, TaxCode, NINumber) VALUES (EmpId, vFreq, taxcode, NINO)
  ON DUPLICATE KEY UPDATE PayFreq = vFreq, TaxCode = taxcode, NINumber = NINO;
END //
DELIMITER ;
