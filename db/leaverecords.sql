-- Leave records: the procedures the helpers CreateJsonDataHelper and LeaveJson call directly for leave and
-- holidays: request lists with paging, request details, holiday history, calendar, allocations, holiday locks.
-- (The own-request pages, spGetMyReq*/*TeamRequest, and the attendance-side leave procedures are in employeerecords.sql.)

-- Locks of a branch for a period; LockType 1 = holiday, 2 = attendance; Status 1 = locked.
CREATE TABLE tblHolidayLock (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  BranchId INT NOT NULL,
  FromDate DATETIME NOT NULL,
  ToDate DATETIME NOT NULL,
  LockType INT NOT NULL DEFAULT 1,
  Status INT NOT NULL DEFAULT 1
);

-- One row per leave request with what the request lists read.
CREATE VIEW vwLeaveRequest AS
SELECT r.LeaveReqId, r.EmpId, r.EmpId AS RequestBy, e.Emp_Code, e.FirstName, e.LastName, r.LeaveId, l.Code AS LeaveCode,
       l.Name AS NAME, l.ColorCode, r.FromDate, r.ToDate AS Todate, r.Days, r.Status AS STATUS, COALESCE(r.Remarks, '') AS ActionRemarks,
       r.RequestOn AS CreatedOn, COALESCE(r.ApprovedOn, r.RequestOn) AS ActionDate, COALESCE(e.ImageName, '') AS ImageName,
       COALESCE(e.DOJ, TIMESTAMP('1900-01-01')) AS DOJ, r.AdminStatus, COALESCE(j.JobRoleName, '') AS RoleName,
       COALESCE(b.Branch_Name, '') AS Branch_Name, COALESCE(d.Department, '') AS Department, e.Branch_Id AS BranchId,
       (SELECT ej.JobRole_Id FROM tblEmpJobRole ej WHERE ej.Emp_Id = r.EmpId ORDER BY ej.IsDefault DESC, ej.Id LIMIT 1) AS JobRoleId,
       COALESCE(r.CreatedBy, 0) AS CreatedBy, CONCAT(COALESCE(e.FirstName, ''), ' ', COALESCE(e.LastName, ''), ' ', COALESCE(e.Emp_Code, '')) AS SearchText
FROM tblLeaveRequest r
JOIN tblEmployee e ON e.Id = r.EmpId
LEFT JOIN tblLeave l ON l.LeaveId = r.LeaveId
LEFT JOIN tblJobRole j ON j.Id = e.Designation_Id
LEFT JOIN tblBranch b ON b.Id = e.Branch_Id
LEFT JOIN tblDepartment d ON d.Id = e.Dept_Id;

DELIMITER //
-- Leave requests a manager (vUserId, an employee) acts on: those of the employees of the manager's branch, by status
-- (1 = approved, with approved-with-changes). First/Next/Prev/Last page over LeaveReqId, newest first.
CREATE PROCEDURE spGetFirstLeaveRequest(IN vOrderCol NVARCHAR(50), IN vLimit BIGINT, IN vUserId BIGINT, IN vReqStatus BIGINT)
BEGIN
  SELECT v.* FROM vwLeaveRequest v
  WHERE v.BranchId = (SELECT m.Branch_Id FROM tblEmployee m WHERE m.Id = vUserId)
    AND (v.STATUS = vReqStatus OR (vReqStatus = 1 AND v.STATUS = 3))
  ORDER BY v.LeaveReqId DESC LIMIT vLimit;
END //

CREATE PROCEDURE spGetNextLeaveRequest(IN vLRId BIGINT, IN vOrderCol NVARCHAR(50), IN vLimit BIGINT, IN vUserId BIGINT, IN vReqStatus BIGINT)
BEGIN
  SELECT v.* FROM vwLeaveRequest v
  WHERE v.BranchId = (SELECT m.Branch_Id FROM tblEmployee m WHERE m.Id = vUserId)
    AND (v.STATUS = vReqStatus OR (vReqStatus = 1 AND v.STATUS = 3)) AND v.LeaveReqId < vLRId
  ORDER BY v.LeaveReqId DESC LIMIT vLimit;
END //

CREATE PROCEDURE spGetPrevLeaveRequest(IN vLRId BIGINT, IN vOrderCol NVARCHAR(50), IN vLimit BIGINT, IN vUserId BIGINT, IN vReqStatus BIGINT)
BEGIN
  SELECT v.* FROM vwLeaveRequest v
  WHERE v.BranchId = (SELECT m.Branch_Id FROM tblEmployee m WHERE m.Id = vUserId)
    AND (v.STATUS = vReqStatus OR (vReqStatus = 1 AND v.STATUS = 3)) AND v.LeaveReqId > vLRId
  ORDER BY v.LeaveReqId LIMIT vLimit;
END //

CREATE PROCEDURE spGetLastLeaveRequest(IN vOrderCol NVARCHAR(50), IN vLimit BIGINT, IN vUserId BIGINT, IN vReqStatus BIGINT)
BEGIN
  SELECT v.* FROM vwLeaveRequest v
  WHERE v.BranchId = (SELECT m.Branch_Id FROM tblEmployee m WHERE m.Id = vUserId)
    AND (v.STATUS = vReqStatus OR (vReqStatus = 1 AND v.STATUS = 3))
  ORDER BY v.LeaveReqId LIMIT vLimit;
END //

CREATE PROCEDURE spSearchFirstLeaveRequest(IN vSearchString NVARCHAR(50), IN vOrderCol NVARCHAR(50), IN vLimit BIGINT, IN vUserId BIGINT,
  IN vReqStatus BIGINT)
BEGIN
  SELECT v.* FROM vwLeaveRequest v
  WHERE v.BranchId = (SELECT m.Branch_Id FROM tblEmployee m WHERE m.Id = vUserId)
    AND (v.STATUS = vReqStatus OR (vReqStatus = 1 AND v.STATUS = 3)) AND v.SearchText LIKE CONCAT('%', vSearchString, '%')
  ORDER BY v.LeaveReqId DESC LIMIT vLimit;
END //

CREATE PROCEDURE spSearchNextLeaveRequest(IN vSearchString NVARCHAR(50), IN vLRId BIGINT, IN vOrderCol NVARCHAR(50), IN vLimit BIGINT,
  IN vUserId BIGINT, IN vReqStatus BIGINT)
BEGIN
  SELECT v.* FROM vwLeaveRequest v
  WHERE v.BranchId = (SELECT m.Branch_Id FROM tblEmployee m WHERE m.Id = vUserId)
    AND (v.STATUS = vReqStatus OR (vReqStatus = 1 AND v.STATUS = 3)) AND v.SearchText LIKE CONCAT('%', vSearchString, '%')
    AND v.LeaveReqId < vLRId
  ORDER BY v.LeaveReqId DESC LIMIT vLimit;
END //

CREATE PROCEDURE spSearchPrevLeaveRequest(IN vSearchString NVARCHAR(50), IN vLRId BIGINT, IN vOrderCol NVARCHAR(50), IN vLimit BIGINT,
  IN vUserId BIGINT, IN vReqStatus BIGINT)
BEGIN
  SELECT v.* FROM vwLeaveRequest v
  WHERE v.BranchId = (SELECT m.Branch_Id FROM tblEmployee m WHERE m.Id = vUserId)
    AND (v.STATUS = vReqStatus OR (vReqStatus = 1 AND v.STATUS = 3)) AND v.SearchText LIKE CONCAT('%', vSearchString, '%')
    AND v.LeaveReqId > vLRId
  ORDER BY v.LeaveReqId LIMIT vLimit;
END //

CREATE PROCEDURE spSearchLastLeaveRequest(IN vSearchString NVARCHAR(50), IN vOrderCol NVARCHAR(50), IN vLimit BIGINT, IN vUserId BIGINT,
  IN vReqStatus BIGINT)
BEGIN
  SELECT v.* FROM vwLeaveRequest v
  WHERE v.BranchId = (SELECT m.Branch_Id FROM tblEmployee m WHERE m.Id = vUserId)
    AND (v.STATUS = vReqStatus OR (vReqStatus = 1 AND v.STATUS = 3)) AND v.SearchText LIKE CONCAT('%', vSearchString, '%')
  ORDER BY v.LeaveReqId LIMIT vLimit;
END //

CREATE PROCEDURE spGetFirstLeaveRequestWithDef(IN vOrderCol NVARCHAR(50), IN vLimit BIGINT, IN vUserId BIGINT, IN vReqStatus BIGINT,
  IN JRXML LONGTEXT)
BEGIN
  SELECT v.* FROM vwLeaveRequest v
  WHERE LOCATE(CONCAT('<id>', v.JobRoleId, '</id>'), JRXML) > 0
    AND (v.STATUS = vReqStatus OR (vReqStatus = 1 AND v.STATUS = 3))
  ORDER BY v.LeaveReqId DESC LIMIT vLimit;
END //

CREATE PROCEDURE spGetNextLeaveRequestWithDef(IN vLRId BIGINT, IN vOrderCol NVARCHAR(50), IN vLimit BIGINT, IN vUserId BIGINT,
  IN vReqStatus BIGINT, IN JRXML LONGTEXT)
BEGIN
  SELECT v.* FROM vwLeaveRequest v
  WHERE LOCATE(CONCAT('<id>', v.JobRoleId, '</id>'), JRXML) > 0
    AND (v.STATUS = vReqStatus OR (vReqStatus = 1 AND v.STATUS = 3)) AND v.LeaveReqId < vLRId
  ORDER BY v.LeaveReqId DESC LIMIT vLimit;
END //

CREATE PROCEDURE spSearchFirstLeaveRequestWithDef(IN vSearchString NVARCHAR(50), IN vOrderCol NVARCHAR(50), IN vLimit BIGINT,
  IN vUserId BIGINT, IN vReqStatus BIGINT, IN JRXML LONGTEXT)
BEGIN
  SELECT v.* FROM vwLeaveRequest v
  WHERE LOCATE(CONCAT('<id>', v.JobRoleId, '</id>'), JRXML) > 0
    AND (v.STATUS = vReqStatus OR (vReqStatus = 1 AND v.STATUS = 3)) AND v.SearchText LIKE CONCAT('%', vSearchString, '%')
  ORDER BY v.LeaveReqId DESC LIMIT vLimit;
END //

CREATE PROCEDURE spSearchNextLeaveRequestWithDef(IN vSearchString NVARCHAR(50), IN vLRId BIGINT, IN vOrderCol NVARCHAR(50), IN vLimit BIGINT,
  IN vUserId BIGINT, IN vReqStatus BIGINT, IN JRXML LONGTEXT)
BEGIN
  SELECT v.* FROM vwLeaveRequest v
  WHERE LOCATE(CONCAT('<id>', v.JobRoleId, '</id>'), JRXML) > 0
    AND (v.STATUS = vReqStatus OR (vReqStatus = 1 AND v.STATUS = 3)) AND v.SearchText LIKE CONCAT('%', vSearchString, '%')
    AND v.LeaveReqId < vLRId
  ORDER BY v.LeaveReqId DESC LIMIT vLimit;
END //

-- Default approval rule (tblLeaveApprovalPriority rows without JobRoleId): rows when the employee's job role approves in it.
CREATE PROCEDURE spCheckJRInDefaulRule(IN LEmpID BIGINT)
BEGIN
  SELECT p.Id FROM tblLeaveApprovalPriority p
  WHERE p.JobRoleId IS NULL
    AND p.ApprovedBy = (SELECT ej.JobRole_Id FROM tblEmpJobRole ej WHERE ej.Emp_Id = LEmpID ORDER BY ej.IsDefault DESC, ej.Id LIMIT 1);
END //

-- Job roles without an approval rule of their own (the default rule applies to them).
CREATE PROCEDURE spGetJRNotApprove()
BEGIN
  SELECT j.Id, j.JobRoleName AS RoleName FROM tblJobRole j
  WHERE NOT EXISTS (SELECT 1 FROM tblLeaveApprovalPriority p WHERE p.JobRoleId = j.Id)
  ORDER BY j.Id;
END //

-- Job roles whose own approval rule has the employee's job role as an approver.
CREATE PROCEDURE spGetJRApprUser(IN LUserId BIGINT)
BEGIN
  SELECT DISTINCT p.JobRoleId AS RequestBy FROM tblLeaveApprovalPriority p
  WHERE p.JobRoleId IS NOT NULL
    AND p.ApprovedBy = (SELECT ej.JobRole_Id FROM tblEmpJobRole ej WHERE ej.Emp_Id = LUserId ORDER BY ej.IsDefault DESC, ej.Id LIMIT 1);
END //

CREATE PROCEDURE spGetJRLeaveStatus(IN EmpId BIGINT)
BEGIN
  SELECT ej.JobRole_Id AS Designation_Id, COALESCE(e.DOJ, TIMESTAMP('1900-01-01')) AS FromDate,
         COALESCE(j.LeaveDayHour, (SELECT s.HolidayDayHoursStatus FROM tblSystemParameter s ORDER BY s.ID LIMIT 1)) AS LeaveDayHourStatus
  FROM tblEmpJobRole ej
  JOIN tblEmployee e ON e.Id = ej.Emp_Id
  LEFT JOIN tblJobRole j ON j.Id = ej.JobRole_Id
  WHERE ej.Emp_Id = EmpId
  ORDER BY ej.IsDefault, ej.Id;
END //

-- An employee's requests by status (1 = approved, with approved-with-changes).
CREATE PROCEDURE spGetMyRequest(IN vEmpId BIGINT, IN Flag BIGINT)
BEGIN
  SELECT r.LeaveReqId AS Id, r.LeaveId, l.Name, r.FromDate, r.ToDate, r.Days, r.Status AS STATUS, COALESCE(r.Remarks, '') AS ActionRemarks,
         CONCAT(COALESCE(a.FirstName, ''), ' ', COALESCE(a.LastName, '')) AS AllocatedBy, e.Emp_Code, l.Code
  FROM tblLeaveRequest r
  JOIN tblEmployee e ON e.Id = r.EmpId
  LEFT JOIN tblLeave l ON l.LeaveId = r.LeaveId
  LEFT JOIN tblEmployee a ON a.Id = r.ApprovedBy
  WHERE r.EmpId = vEmpId AND (r.Status = Flag OR (Flag = 1 AND r.Status = 3))
  ORDER BY r.LeaveReqId DESC;
END //

CREATE PROCEDURE spRequestDetailById(IN LReqId BIGINT)
BEGIN
  SELECT r.LeaveReqId AS Id, r.EmpId AS EmpID, e.Emp_Code, e.FirstName, e.LastName, r.LeaveId, l.Name, l.Code, r.FromDate, r.ToDate, r.Days,
         r.RequestOn AS ActionDate, r.Status, COALESCE(r.CreatedBy, 0) AS CreatedBy, COALESCE(c.FirstName, '') AS Fname,
         COALESCE(c.LastName, '') AS Lname, r.AdminStatus
  FROM tblLeaveRequest r
  JOIN tblEmployee e ON e.Id = r.EmpId
  LEFT JOIN tblLeave l ON l.LeaveId = r.LeaveId
  LEFT JOIN tblEmployee c ON c.Id = r.CreatedBy
  WHERE r.LeaveReqId = LReqId;
END //

CREATE PROCEDURE spGetLeaveReqData(IN vLeaveReqId BIGINT)
BEGIN
  SELECT r.LeaveId, r.FromDate, r.ToDate, r.Days, COALESCE(r.Remarks, '') AS ActionRemarks, r.RequestOn AS CreatedOn,
         COALESCE(r.ApprovedOn, r.RequestOn) AS ActionDate, r.Status AS STATUS
  FROM tblLeaveRequest r WHERE r.LeaveReqId = vLeaveReqId;
END //

CREATE PROCEDURE spGetLeaveReqStatus(IN LeaveReqId BIGINT, IN EmpId BIGINT)
BEGIN
  SELECT r.Status FROM tblLeaveRequest r WHERE r.LeaveReqId = LeaveReqId AND r.EmpId = EmpId;
END //

-- Rows when the branch has a holiday lock (with that status) overlapping the period.
CREATE PROCEDURE spCheckHolidayLockStatus(IN vBranchId BIGINT, IN FromDate DATETIME, IN ToDate DATETIME, IN vStatus TINYINT)
BEGIN
  SELECT k.Id, k.BranchId, k.FromDate, k.ToDate FROM tblHolidayLock k
  WHERE k.BranchId = vBranchId AND k.LockType = 1 AND k.Status = vStatus
    AND DATE(k.FromDate) <= DATE(ToDate) AND DATE(k.ToDate) >= DATE(FromDate);
END //

-- Holiday and attendance locks of the employee's branch overlapping the period.
CREATE PROCEDURE spCheckAttHoliLockBetPeriod(IN EmpId BIGINT, IN FromDate DATETIME, IN ToDate DATETIME)
BEGIN
  SELECT k.BranchId, k.FromDate, k.ToDate, k.LockType, k.Status FROM tblHolidayLock k
  WHERE k.BranchId = (SELECT e.Branch_Id FROM tblEmployee e WHERE e.Id = EmpId) AND k.Status = 1
    AND DATE(k.FromDate) <= DATE(ToDate) AND DATE(k.ToDate) >= DATE(FromDate);
END //

-- Approved requests of an employee overlapping a period, for the calendar.
CREATE PROCEDURE spGetLeaveRequest(IN EmpId BIGINT, IN vFromDate DATETIME, IN vToDate DATETIME)
BEGIN
  SELECT r.Status, r.EmpId, r.LeaveId, r.FromDate, r.ToDate, r.Days, l.ColorCode, l.Name, l.Code
  FROM tblLeaveRequest r LEFT JOIN tblLeave l ON l.LeaveId = r.LeaveId
  WHERE r.EmpId = EmpId AND r.Status IN (1, 3) AND DATE(r.FromDate) <= DATE(vToDate) AND DATE(r.ToDate) >= DATE(vFromDate)
  ORDER BY r.FromDate;
END //

-- Actions taken on an employee's requests, newest first; Next pages on below vLastReqId (the last action Id shown).
CREATE PROCEDURE spGetFirstEmpLeaveHistory(IN vEmpId BIGINT, IN vOrderCol NVARCHAR(50), IN vLimit BIGINT)
BEGIN
  SELECT a.Id, r.EmpId AS EmpID, l.Name, l.Code, r.LeaveId, r.FromDate, r.ToDate, r.Days, r.Status, COALESCE(a.UserId, 0) AS ActionBy,
         a.ActionDate, a.ActStatus AS ActionStatus, COALESCE(u.FirstName, '') AS FirstName, COALESCE(u.LastName, '') AS LastName,
         COALESCE(u.Emp_Code, '') AS Emp_Code
  FROM tblLeaveApproval a
  JOIN tblLeaveRequest r ON r.LeaveReqId = a.LeaveReqId
  LEFT JOIN tblLeave l ON l.LeaveId = r.LeaveId
  LEFT JOIN tblEmployee u ON u.Id = a.UserId
  WHERE r.EmpId = vEmpId
  ORDER BY a.Id DESC LIMIT vLimit;
END //

CREATE PROCEDURE spGetNextEmpLeaveHistory(IN vEmpId BIGINT, IN vOrderCol NVARCHAR(50), IN vLimit BIGINT, IN vLastReqId BIGINT)
BEGIN
  SELECT a.Id, r.EmpId AS EmpID, l.Name, l.Code, r.LeaveId, r.FromDate, r.ToDate, r.Days, r.Status, COALESCE(a.UserId, 0) AS ActionBy,
         a.ActionDate, a.ActStatus AS ActionStatus, COALESCE(u.FirstName, '') AS FirstName, COALESCE(u.LastName, '') AS LastName,
         COALESCE(u.Emp_Code, '') AS Emp_Code
  FROM tblLeaveApproval a
  JOIN tblLeaveRequest r ON r.LeaveReqId = a.LeaveReqId
  LEFT JOIN tblLeave l ON l.LeaveId = r.LeaveId
  LEFT JOIN tblEmployee u ON u.Id = a.UserId
  WHERE r.EmpId = vEmpId AND a.Id < vLastReqId
  ORDER BY a.Id DESC LIMIT vLimit;
END //

-- Employees (of the branch of vUserId, with status vStatus) and their allocation of leave vLeaveId; vPageNo from 1.
CREATE PROCEDURE spGetEmpHolidayDetails(IN vStatus INT, IN vUserId INT, IN vLeaveId INT, IN vPageNo INT, IN vLimit INT)
BEGIN
  DECLARE vSkip INT DEFAULT GREATEST(COALESCE(vPageNo, 1) - 1, 0) * vLimit;
  SELECT e.FirstName, e.LastName, e.Id, e.Emp_Code, COALESCE(e.ImageName, '') AS ImageName, e.Branch_Id AS BranchId, b.Branch_Name,
         COALESCE(j.JobRoleName, '') AS RoleName, e.Designation_Id,
         IF(vLeaveId = 1, COALESCE(h.TotalEarnHour, 0), COALESCE(a.AllocatedDays, 0)) AS Allocated_Days,
         IF(vLeaveId = 1, COALESCE(h.SpentEarnHour, 0), COALESCE(a.SpentDays, 0)) AS Spent_Days
  FROM tblEmployee e
  LEFT JOIN tblBranch b ON b.Id = e.Branch_Id
  LEFT JOIN tblJobRole j ON j.Id = e.Designation_Id
  LEFT JOIN tblLeaveAllocation a ON a.EmpId = e.Id AND a.LeaveId = vLeaveId
  LEFT JOIN tblEmpHolidayHours h ON h.EmpId = e.Id
  WHERE e.Status = vStatus AND e.Branch_Id = (SELECT m.Branch_Id FROM tblEmployee m WHERE m.Id = vUserId)
  ORDER BY e.Id DESC LIMIT vLimit OFFSET vSkip;
END //

CREATE PROCEDURE spGetSearchEmpHolidayDetails(IN vStatus INT, IN vSearchString NVARCHAR(50), IN vUserId INT, IN vPageNo INT, IN vLimit INT,
  IN vLeaveId INT)
BEGIN
  DECLARE vSkip INT DEFAULT GREATEST(COALESCE(vPageNo, 1) - 1, 0) * vLimit;
  SELECT e.FirstName, e.LastName, e.Id, e.Emp_Code, COALESCE(e.ImageName, '') AS ImageName, e.Branch_Id AS BranchId, b.Branch_Name,
         COALESCE(j.JobRoleName, '') AS RoleName, e.Designation_Id,
         IF(vLeaveId = 1, COALESCE(h.TotalEarnHour, 0), COALESCE(a.AllocatedDays, 0)) AS Allocated_Days,
         IF(vLeaveId = 1, COALESCE(h.SpentEarnHour, 0), COALESCE(a.SpentDays, 0)) AS Spent_Days
  FROM tblEmployee e
  LEFT JOIN tblBranch b ON b.Id = e.Branch_Id
  LEFT JOIN tblJobRole j ON j.Id = e.Designation_Id
  LEFT JOIN tblLeaveAllocation a ON a.EmpId = e.Id AND a.LeaveId = vLeaveId
  LEFT JOIN tblEmpHolidayHours h ON h.EmpId = e.Id
  WHERE e.Status = vStatus AND e.Branch_Id = (SELECT m.Branch_Id FROM tblEmployee m WHERE m.Id = vUserId)
    AND CONCAT(COALESCE(e.FirstName, ''), ' ', COALESCE(e.LastName, ''), ' ', COALESCE(e.Emp_Code, '')) LIKE CONCAT('%', vSearchString, '%')
  ORDER BY e.Id DESC LIMIT vLimit OFFSET vSkip;
END //

CREATE PROCEDURE spGetEmpLeaveByLId(IN EmpId BIGINT, IN LeaveId BIGINT)
BEGIN
  SELECT e.Id, e.FirstName, e.LastName, e.Emp_Code, a.LeaveId AS Leave_id, l.Code, l.Name, a.AllocatedDays AS Allocated_Days,
         a.SpentDays AS Spent_Days
  FROM tblLeaveAllocation a
  JOIN tblEmployee e ON e.Id = a.EmpId
  JOIN tblLeave l ON l.LeaveId = a.LeaveId
  WHERE a.EmpId = EmpId AND a.LeaveId = LeaveId;
END //
DELIMITER ;
