-- Shift schedules: shifts, the shifts assigned to employees by day and job role, break rules by age group.
ALTER TABLE tblEmployee ADD COLUMN IF NOT EXISTS SchTotalAllow INT NOT NULL DEFAULT 0;

CREATE TABLE tblShift (
  ShiftId INT AUTO_INCREMENT PRIMARY KEY,
  ShiftName NVARCHAR(100) NULL,
  StartTime DATETIME NOT NULL,
  EndTime DATETIME NOT NULL,
  BreakMinutes INT NOT NULL DEFAULT 0,
  BranchId INT NULL,
  Status INT NOT NULL DEFAULT 1
);

-- One row per employee and day: a shift (for a job role, at a branch: another branch = transfer) or a week off.
CREATE TABLE tblEmpShift (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  EmpId INT NOT NULL,
  ShiftDate DATE NOT NULL,
  ShiftId INT NULL,
  JobRoleId INT NULL,
  BranchId INT NULL,
  PlusDay INT NOT NULL DEFAULT 0,
  OverrideStatus INT NOT NULL DEFAULT 0,
  WeekOff INT NOT NULL DEFAULT 0
);

CREATE TABLE tblScheduleSetting (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  EmployerNIPercent DECIMAL(10,2) NOT NULL DEFAULT 0,
  IsContractShow INT NOT NULL DEFAULT 1
);

CREATE TABLE tblAgeGroup (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  FromAge INT NOT NULL,
  ToAge INT NOT NULL,
  FromDate DATETIME NULL,
  ToDate DATETIME NULL
);

CREATE TABLE tblBreakRule (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  AgeId INT NOT NULL,
  FromEmpHourWork INT NOT NULL,
  ToEmpHourWork INT NOT NULL,
  Paid DECIMAL(10,2) NOT NULL DEFAULT 0,
  UnPaid DECIMAL(10,2) NOT NULL DEFAULT 0,
  FromDate DATETIME NULL,
  ToDate DATETIME NULL
);

DELIMITER //
CREATE PROCEDURE spGetBreakRulesWithAgeGroup()
BEGIN
  SELECT b.Id, b.AgeId, a.FromAge, a.ToAge, b.FromEmpHourWork, b.ToEmpHourWork, b.Paid, b.UnPaid,
         COALESCE(a.FromDate, CAST('1900-01-01' AS DATETIME)) AS AgeFromDate, COALESCE(a.ToDate, CAST('9999-12-31' AS DATETIME)) AS AgeToDate,
         COALESCE(b.FromDate, CAST('1900-01-01' AS DATETIME)) AS BreakFromDate, COALESCE(b.ToDate, CAST('9999-12-31' AS DATETIME)) AS BreakToDate
  FROM tblBreakRule b JOIN tblAgeGroup a ON a.Id = b.AgeId
  ORDER BY a.FromAge, b.FromEmpHourWork;
END //

CREATE PROCEDURE spGetEmpScheduleInfo(IN EmpId INT)
BEGIN
  SELECT e.Id AS EmpId, COALESCE(e.Emp_Code, '') AS EmpCode,
         CONCAT(COALESCE(e.FirstName, ''), ' ', COALESCE(e.LastName, '')) AS EmpName, COALESCE(e.Branch_Id, 0) AS BranchId,
         COALESCE(jr.PayRate, 0) AS PayRate, COALESCE(jr.JobRole_Id, 0) AS JobRoleId, COALESCE(j.JobRoleName, '') AS JobRoleName,
         COALESCE(e.ContractHours, 0) AS ContractHours,
         IF((SELECT COUNT(*) FROM tblEmpJobRole x WHERE x.Emp_Id = e.Id) > 1, 1, 0) AS MultiJRStatus,
         e.SchTotalAllow,
         COALESCE((SELECT s.IsContractShow FROM tblScheduleSetting s ORDER BY s.Id LIMIT 1), 1) AS IsContractShow,
         COALESCE((SELECT s.EmployerNIPercent FROM tblScheduleSetting s ORDER BY s.Id LIMIT 1), 0) AS NIPercent
  FROM tblEmployee e
  LEFT JOIN tblEmpJobRole jr ON jr.Id = (SELECT y.Id FROM tblEmpJobRole y WHERE y.Emp_Id = e.Id ORDER BY y.IsDefault DESC, y.Id LIMIT 1)
  LEFT JOIN tblJobRole j ON j.Id = jr.JobRole_Id
  WHERE e.Id = EmpId;
END //

CREATE PROCEDURE spGetEmpScheduledShifts(IN EmpId INT, IN FromDate DATETIME, IN ToDate DATETIME)
BEGIN
  SELECT es.ShiftDate, es.WeekOff, COALESCE(es.ShiftId, 0) AS ShiftId, COALESCE(s.ShiftName, '') AS ShiftName,
         COALESCE(s.StartTime, CAST('1900-01-01' AS DATETIME)) AS StartTime, COALESCE(s.EndTime, CAST('1900-01-01' AS DATETIME)) AS EndTime,
         COALESCE(s.BreakMinutes, 0) AS BreakMinutes, es.PlusDay, es.OverrideStatus,
         COALESCE(es.JobRoleId, 0) AS JobRoleId, COALESCE(j.JobRoleName, '') AS JobRoleName,
         COALESCE(ejr.PayRate, 0) AS PayRate,
         COALESCE(es.BranchId, e.Branch_Id, 0) AS BranchId, COALESCE(b.Branch_Name, '') AS BranchName, COALESCE(b.Branch_Code, '') AS BranchCode,
         IF(es.BranchId IS NOT NULL AND es.BranchId <> COALESCE(e.Branch_Id, 0), 1, 0) AS Transferred
  FROM tblEmpShift es
  JOIN tblEmployee e ON e.Id = es.EmpId
  LEFT JOIN tblShift s ON s.ShiftId = es.ShiftId
  LEFT JOIN tblJobRole j ON j.Id = es.JobRoleId
  LEFT JOIN tblEmpJobRole ejr ON ejr.Id = (SELECT y.Id FROM tblEmpJobRole y WHERE y.Emp_Id = es.EmpId AND y.JobRole_Id = es.JobRoleId LIMIT 1)
  LEFT JOIN tblBranch b ON b.Id = COALESCE(es.BranchId, e.Branch_Id)
  WHERE es.EmpId = EmpId AND es.ShiftDate BETWEEN DATE(FromDate) AND DATE(ToDate)
  ORDER BY es.ShiftDate, s.StartTime;
END //

-- Approved leave of an employee overlapping a period; LIncludeStatus 1 = leave counted in cost.
CREATE PROCEDURE spGetEmpLeaveForSchedule(IN EmpId INT, IN FromDate DATETIME, IN ToDate DATETIME)
BEGIN
  SELECT r.LeaveReqId, r.LeaveId, COALESCE(l.Code, '') AS LCode, COALESCE(l.ColorCode, '') AS LColorCode,
         r.FromDate, r.ToDate, r.Days, COALESCE(l.LeaveInclude, 0) AS LIncludeStatus
  FROM tblLeaveRequest r LEFT JOIN tblLeave l ON l.LeaveId = r.LeaveId
  WHERE r.EmpId = EmpId AND r.Status IN (1, 3) AND DATE(r.FromDate) <= DATE(ToDate) AND DATE(r.ToDate) >= DATE(FromDate)
  ORDER BY r.FromDate;
END //

-- Shifts scheduled in a period by job role, with how many employees work each.
CREATE PROCEDURE spGetJobRoleSchedule(IN FromDate DATETIME, IN ToDate DATETIME)
BEGIN
  SELECT es.ShiftDate, COALESCE(es.JobRoleId, 0) AS JobRoleId, COALESCE(j.JobRoleName, '') AS JobRoleName,
         es.ShiftId, s.ShiftName, s.StartTime, s.EndTime, MAX(es.PlusDay) AS PlusDay, MAX(es.OverrideStatus) AS OverrideStatus,
         COUNT(*) AS EmpCount
  FROM tblEmpShift es
  JOIN tblShift s ON s.ShiftId = es.ShiftId
  LEFT JOIN tblJobRole j ON j.Id = es.JobRoleId
  WHERE es.WeekOff = 0 AND es.ShiftDate BETWEEN DATE(FromDate) AND DATE(ToDate)
  GROUP BY es.ShiftDate, es.JobRoleId, j.JobRoleName, es.ShiftId, s.ShiftName, s.StartTime, s.EndTime
  ORDER BY es.ShiftDate, es.JobRoleId, s.StartTime;
END //
DELIMITER ;
