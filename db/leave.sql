-- Leave: leave types, allocations, requests with their approvals, leave rules, holiday hours (earned/spent).
ALTER TABLE tblEmployee ADD COLUMN IF NOT EXISTS ContractHours DECIMAL(10,2) NULL;

CREATE TABLE tblLeave (
  LeaveId INT AUTO_INCREMENT PRIMARY KEY,
  Name NVARCHAR(100) NULL,
  Code NVARCHAR(20) NULL,
  ColorCode NVARCHAR(20) NULL,
  LeaveInclude INT NOT NULL DEFAULT 1,
  ShowAllocated INT NOT NULL DEFAULT 1,
  Status INT NOT NULL DEFAULT 1
);

-- LeaveId 1 is the holiday (hours) leave the code treats apart.
INSERT INTO tblLeave (LeaveId, Name, Code, ColorCode) VALUES (1, 'Holiday', 'HOL', '#2E86C1');

CREATE TABLE tblLeaveAllocation (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  EmpId INT NOT NULL,
  LeaveId INT NOT NULL,
  AllocatedDays DECIMAL(10,2) NOT NULL DEFAULT 0,
  SpentDays DECIMAL(10,2) NOT NULL DEFAULT 0
);

-- Status: 0 pending, 1 approved, 2 declined, 3 approved with changes, 4 deleted after approval, 8 deleted while pending.
CREATE TABLE tblLeaveRequest (
  LeaveReqId INT AUTO_INCREMENT PRIMARY KEY,
  EmpId INT NOT NULL,
  LeaveId INT NOT NULL,
  FromDate DATETIME NOT NULL,
  ToDate DATETIME NOT NULL,
  Days DECIMAL(10,2) NOT NULL DEFAULT 0,
  Remarks NVARCHAR(1000) NULL,
  Status INT NOT NULL DEFAULT 0,
  AdminStatus INT NOT NULL DEFAULT 0,
  ApplicationStatus INT NOT NULL DEFAULT 0,
  RequestOn DATETIME NOT NULL,
  ApprovedOn DATETIME NULL,
  ApprovedBy INT NULL,
  CreatedBy INT NULL
);

CREATE TABLE tblLeaveApproval (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  LeaveReqId INT NOT NULL,
  UserId INT NULL,
  ActStatus INT NOT NULL,
  Remarks NVARCHAR(1000) NULL,
  IsApproveAll INT NOT NULL DEFAULT 1,
  NewLeaveId INT NULL,
  NewFromDate DATETIME NULL,
  NewToDate DATETIME NULL,
  NewDays DECIMAL(10,2) NULL,
  ActionDate DATETIME NOT NULL
);

CREATE TABLE tblLeaveRule (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  StartDate DATETIME NULL,
  AutoIncrement INT NOT NULL DEFAULT 0,
  CFEnable INT NOT NULL DEFAULT 0,
  LeaveYear INT NULL,
  AdminStatus INT NOT NULL DEFAULT 0,
  AccruedHoliday INT NOT NULL DEFAULT 0,
  ActualHoliday INT NOT NULL DEFAULT 0,
  FirstDayOfWeek NVARCHAR(20) NULL
);

-- Approval chain: which job role approves requests of a job role, in which order; JobRoleId NULL = default chain.
CREATE TABLE tblLeaveApprovalPriority (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  JobRoleId INT NULL,
  ApprovedBy INT NOT NULL,
  Priority INT NOT NULL
);

CREATE TABLE tblRegionELP (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  BranchId INT NOT NULL,
  EarnLeave_Percentage DECIMAL(10,2) NOT NULL DEFAULT 0,
  Working_Hour DECIMAL(10,2) NOT NULL DEFAULT 0,
  ContractHour DECIMAL(10,2) NOT NULL DEFAULT 0,
  FromDate DATETIME NOT NULL
);

CREATE TABLE tblEmpHolidayHours (
  EmpId INT PRIMARY KEY,
  TotalEarnHour DECIMAL(10,2) NOT NULL DEFAULT 0,
  SpentEarnHour DECIMAL(10,2) NOT NULL DEFAULT 0,
  TotalConEarnHours DECIMAL(10,2) NOT NULL DEFAULT 0
);

CREATE TABLE tblHolidayEntitleHistory (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  EmpId INT NOT NULL,
  CurrentHours DECIMAL(10,2) NULL,
  NewHours DECIMAL(10,2) NULL,
  EffectiveFrom DATETIME NULL,
  CreatedBy INT NULL,
  CreatedOn DATETIME NOT NULL
);

CREATE TABLE tblLeaveNotification (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  LeaveId INT NULL,
  UserId INT NULL,
  EmpId INT NULL,
  ToEmpId INT NULL,
  FromDate DATETIME NULL,
  ToDate DATETIME NULL,
  MessageType INT NULL,
  Message NVARCHAR(1000) NULL,
  CreatedOn DATETIME NOT NULL
);

CREATE TABLE tblLeaveMailQueue (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  LeaveReqId INT NULL,
  LeaveId INT NULL,
  EmpId INT NULL,
  ToEmpId INT NULL,
  ToEmail NVARCHAR(200) NULL,
  FromDate DATETIME NULL,
  ToDate DATETIME NULL,
  Days DECIMAL(10,2) NULL,
  Remarks NVARCHAR(1000) NULL,
  MessageType INT NULL,
  Sent INT NOT NULL DEFAULT 0,
  CreatedOn DATETIME NOT NULL
);

CREATE TABLE tblAttReprocessQueue (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  EmpId INT NOT NULL,
  AttDate DATETIME NOT NULL,
  Action NVARCHAR(50) NULL,
  CreatedOn DATETIME NOT NULL
);

DELIMITER //
-- Adds (or, with a negative pDays, takes back) spent days/hours of an employee's leave.
CREATE PROCEDURE spLeaveAddSpent(IN pEmpId INT, IN pLeaveId INT, IN pDays DECIMAL(10,2))
BEGIN
  IF pLeaveId = 1 THEN
    INSERT INTO tblEmpHolidayHours (EmpId, SpentEarnHour) VALUES (pEmpId, pDays)
      ON DUPLICATE KEY UPDATE SpentEarnHour = SpentEarnHour + pDays;
  ELSE
    UPDATE tblLeaveAllocation SET SpentDays = SpentDays + pDays
      WHERE tblLeaveAllocation.EmpId = pEmpId AND tblLeaveAllocation.LeaveId = pLeaveId;
  END IF;
END //

CREATE PROCEDURE spAddLeaveRequest1(IN FromDate DATETIME, IN LeaveId INT, IN EmpId INT, IN ToDate DATETIME, IN Days DECIMAL(10,2),
  IN Remark NVARCHAR(1000), IN UserId INT, IN AdminStatus INT, IN ApplicationStatus INT)
BEGIN
  DECLARE vStatus INT;
  IF ToDate < FromDate THEN
    SELECT 'To date must not be before from date.' AS Result;
  ELSEIF EXISTS (SELECT 1 FROM tblLeaveRequest r WHERE r.EmpId = EmpId AND r.Status IN (0, 1, 3)
                 AND DATE(r.FromDate) <= DATE(ToDate) AND DATE(r.ToDate) >= DATE(FromDate)) THEN
    SELECT 'Leave already requested for the selected period.' AS Result;
  ELSE
    SET vStatus = IF(AdminStatus = 1 OR ApplicationStatus = 0, 1, 0);
    INSERT INTO tblLeaveRequest (EmpId, LeaveId, FromDate, ToDate, Days, Remarks, Status, AdminStatus, ApplicationStatus,
      RequestOn, ApprovedOn, ApprovedBy, CreatedBy)
    VALUES (EmpId, LeaveId, FromDate, ToDate, Days, Remark, vStatus, AdminStatus, ApplicationStatus,
      NOW(), IF(vStatus = 1, NOW(), NULL), IF(vStatus = 1, UserId, NULL), UserId);
    IF vStatus = 1 THEN
      CALL spLeaveAddSpent(EmpId, LeaveId, Days);
    END IF;
    SELECT IF(vStatus = 1, 'Leave approved.', 'Leave request sent.') AS Result;
  END IF;
END //

CREATE PROCEDURE spCheckEmpLeaveOnDate(IN ShiftDate DATETIME, IN EmpId INT)
BEGIN
  SELECT r.LeaveReqId, r.LeaveId, l.Code, l.Name AS LeaveName, r.FromDate, r.ToDate, r.Days
  FROM tblLeaveRequest r LEFT JOIN tblLeave l ON l.LeaveId = r.LeaveId
  WHERE r.EmpId = EmpId AND r.Status IN (1, 3) AND DATE(ShiftDate) BETWEEN DATE(r.FromDate) AND DATE(r.ToDate);
END //

CREATE PROCEDURE spCompareAllocateLeaveHours(IN EmpId INT, IN LeaveId INT, IN Days DECIMAL(10,2), IN FromDate DATETIME,
  IN ToDate DATETIME, IN LeaveReqId INT)
BEGIN
  DECLARE vAvail DECIMAL(10,2);
  IF LeaveId = 1 THEN
    SELECT COALESCE(SUM(h.TotalEarnHour - h.SpentEarnHour), 0) INTO vAvail FROM tblEmpHolidayHours h WHERE h.EmpId = EmpId;
  ELSE
    SELECT COALESCE(SUM(a.AllocatedDays - a.SpentDays), 0) INTO vAvail FROM tblLeaveAllocation a
      WHERE a.EmpId = EmpId AND a.LeaveId = LeaveId;
  END IF;
  SET vAvail = vAvail - (SELECT COALESCE(SUM(r.Days), 0) FROM tblLeaveRequest r
    WHERE r.EmpId = EmpId AND r.LeaveId = LeaveId AND r.Status = 0 AND r.LeaveReqId <> LeaveReqId);
  SELECT IF(Days <= vAvail, 1, 0) AS Result;
END //

CREATE PROCEDURE spDeletePenndingHolidayReq(IN LeaveReqId INT, IN UserId INT)
BEGIN
  UPDATE tblLeaveRequest SET Status = 8 WHERE tblLeaveRequest.LeaveReqId = LeaveReqId AND tblLeaveRequest.Status = 0;
  IF ROW_COUNT() = 0 THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Only a pending request can be deleted.';
  END IF;
  INSERT INTO tblLeaveApproval (LeaveReqId, UserId, ActStatus, ActionDate) VALUES (LeaveReqId, UserId, 8, NOW());
END //

CREATE PROCEDURE spGetLeaveAdminStatus()
BEGIN
  SELECT COALESCE((SELECT AdminStatus FROM tblLeaveRule ORDER BY Id LIMIT 1), 0) AS AdminStatus;
END //

CREATE PROCEDURE spGetLeaveAllRemarks(IN LeaveReqId INT)
BEGIN
  SELECT GROUP_CONCAT(t.Remarks ORDER BY t.ActionDate, t.Ord SEPARATOR ', ') AS Remarks
  FROM (SELECT r.Remarks, r.RequestOn AS ActionDate, 0 AS Ord FROM tblLeaveRequest r WHERE r.LeaveReqId = LeaveReqId
        UNION ALL
        SELECT a.Remarks, a.ActionDate, a.Id FROM tblLeaveApproval a WHERE a.LeaveReqId = LeaveReqId) t
  WHERE COALESCE(t.Remarks, '') <> '';
END //

CREATE PROCEDURE spGetLeaveApprovalRemarks(IN LeaveReqId INT)
BEGIN
  SELECT a.Id, a.LeaveReqId, a.UserId, CONCAT(COALESCE(u.FirstName, ''), ' ', COALESCE(u.LastName, '')) AS UserName, a.ActStatus, a.Remarks, a.ActionDate
  FROM tblLeaveApproval a LEFT JOIN tblEmployee u ON u.Id = a.UserId
  WHERE a.LeaveReqId = LeaveReqId ORDER BY a.ActionDate, a.Id;
END //

CREATE PROCEDURE spGetLeaveRequestRemarks(IN LeaveReqId INT)
BEGIN
  SELECT r.LeaveReqId, r.Remarks, r.RequestOn, r.CreatedBy, CONCAT(COALESCE(u.FirstName, ''), ' ', COALESCE(u.LastName, '')) AS CreatedByName
  FROM tblLeaveRequest r LEFT JOIN tblEmployee u ON u.Id = r.CreatedBy
  WHERE r.LeaveReqId = LeaveReqId;
END //

-- Allocation per leave type; Flag 1 = only the leave types shown as allocated.
CREATE PROCEDURE spGetLeaveAllocationDetails(IN EmpId BIGINT, IN Flag BIGINT)
BEGIN
  SELECT l.LeaveId AS Leave_id, l.Name,
         IF(l.LeaveId = 1, COALESCE(h.TotalEarnHour, 0), COALESCE(a.AllocatedDays, 0)) AS Allocated_Days,
         IF(l.LeaveId = 1, COALESCE(h.SpentEarnHour, 0), COALESCE(a.SpentDays, 0)) AS Spent_Days,
         l.Code, l.ColorCode, l.LeaveInclude AS LeaveIncude, l.ShowAllocated AS Show_Allocated
  FROM tblLeave l
  LEFT JOIN tblLeaveAllocation a ON a.LeaveId = l.LeaveId AND a.EmpId = EmpId
  LEFT JOIN tblEmpHolidayHours h ON h.EmpId = EmpId
  WHERE l.Status = 1 AND (COALESCE(Flag, 0) = 0 OR l.ShowAllocated = 1)
  ORDER BY l.LeaveId;
END //

CREATE PROCEDURE spGetLeaveRules()
BEGIN
  SELECT COALESCE(StartDate, MAKEDATE(YEAR(NOW()), 1)) AS StartDate, AutoIncrement, CFEnable,
         COALESCE(LeaveYear, YEAR(NOW())) AS LeaveYear, AdminStatus, AccruedHoliday, ActualHoliday
  FROM tblLeaveRule ORDER BY Id LIMIT 1;
END //

CREATE PROCEDURE spGetLeaveSpentDetails(IN EmpId BIGINT, IN LeaveId BIGINT)
BEGIN
  SELECT r.LeaveReqId, r.LeaveId, l.Code, l.Name AS LeaveName, r.FromDate, r.ToDate, r.Days,
         CONCAT(COALESCE(ua.FirstName, ''), ' ', COALESCE(ua.LastName, '')) AS AllocatedBy, COALESCE(r.ApprovedOn, r.RequestOn) AS ActionDate,
         COALESCE(r.CreatedBy, 0) AS CreatedBy, CONCAT(COALESCE(uc.FirstName, ''), ' ', COALESCE(uc.LastName, '')) AS Created
  FROM tblLeaveRequest r
  LEFT JOIN tblLeave l ON l.LeaveId = r.LeaveId
  LEFT JOIN tblEmployee ua ON ua.Id = r.ApprovedBy
  LEFT JOIN tblEmployee uc ON uc.Id = r.CreatedBy
  WHERE r.EmpId = EmpId AND r.LeaveId = LeaveId AND r.Status IN (1, 3)
  ORDER BY r.FromDate;
END //

CREATE PROCEDURE spGetRegionELPByBranch(IN BranchId BIGINT)
BEGIN
  SELECT e.EarnLeave_Percentage, e.Working_Hour, e.FromDate
  FROM tblRegionELP e WHERE e.BranchId = BranchId AND e.FromDate <= NOW()
  ORDER BY e.FromDate DESC LIMIT 1;
END //

CREATE PROCEDURE spGetLeaveYearStart()
BEGIN
  SELECT COALESCE((SELECT StartDate FROM tblLeaveRule ORDER BY Id LIMIT 1), MAKEDATE(YEAR(NOW()), 1)) AS StartDate;
END //

CREATE PROCEDURE spPopulateAllLeave()
BEGIN
  SELECT LeaveId, Name AS LeaveName, Code, ColorCode FROM tblLeave WHERE Status = 1 ORDER BY LeaveId;
END //

CREATE PROCEDURE spUpdateEmpSpentLeave(IN EmpId INT, IN LeaveId INT, IN Days DECIMAL(10,2))
BEGIN
  CALL spLeaveAddSpent(EmpId, LeaveId, -Days);
END //

-- Leave requests of one employee (EmpId or UserId, the app's user = the employee), filtered by leave type and statuses.
CREATE PROCEDURE spGetEmpLeaveRequests(IN EmpId INT, IN UserId INT, IN LeaveId INT, IN Statuses NVARCHAR(50), IN LeaveReqId INT)
BEGIN
  SELECT r.LeaveReqId, r.EmpId, e.Emp_Code AS EmpCode, CONCAT(COALESCE(e.FirstName, ''), ' ', COALESCE(e.LastName, '')) AS EmpName,
         r.LeaveId, l.Code AS LeaveCode, l.Name AS LeaveName, l.ColorCode, r.FromDate, r.ToDate, r.Days, r.Remarks, r.Status,
         r.RequestOn, r.ApprovedOn, TRIM(CONCAT(COALESCE(u.FirstName, ''), ' ', COALESCE(u.LastName, ''))) AS ApprovedBy, r.CreatedBy
  FROM tblLeaveRequest r
  JOIN tblEmployee e ON e.Id = r.EmpId
  LEFT JOIN tblLeave l ON l.LeaveId = r.LeaveId
  LEFT JOIN tblEmployee u ON u.Id = r.ApprovedBy
  WHERE (COALESCE(EmpId, 0) = 0 OR r.EmpId = EmpId)
    AND (COALESCE(UserId, 0) = 0 OR r.EmpId = UserId)
    AND (COALESCE(LeaveId, 0) = 0 OR r.LeaveId = LeaveId)
    AND (COALESCE(LeaveReqId, 0) = 0 OR r.LeaveReqId = LeaveReqId)
    AND (COALESCE(Statuses, '') = '' OR FIND_IN_SET(r.Status, Statuses) > 0)
  ORDER BY r.FromDate DESC, r.LeaveReqId DESC;
END //

-- Allocation summary of the user's employee (UserId) or of an employee (EmpId).
CREATE PROCEDURE spGetEmpLeaveSummary(IN EmpId INT, IN UserId INT)
BEGIN
  DECLARE vEmpId INT;
  SET vEmpId = IF(COALESCE(UserId, 0) = 0, EmpId, UserId);
  SELECT l.LeaveId, l.Name AS LeaveName, l.Code, l.ColorCode, a.AllocatedDays, a.SpentDays,
         a.AllocatedDays - a.SpentDays AS AvailableDays,
         (SELECT COALESCE(SUM(r.Days), 0) FROM tblLeaveRequest r WHERE r.EmpId = vEmpId AND r.LeaveId = l.LeaveId
            AND r.Status IN (1, 3) AND DATE(r.FromDate) > CURDATE()) AS BookedDays
  FROM tblLeaveAllocation a JOIN tblLeave l ON l.LeaveId = a.LeaveId
  WHERE a.EmpId = vEmpId AND l.Status = 1
  ORDER BY l.LeaveId;
END //

-- Request counts by employee for a branch (0 = all) among the user's branches (tblUserBranch and the user's own);
-- Mode 'Next' pages on after EmpId, otherwise EmpId (0 = all) filters.
CREATE PROCEDURE spGetEmpLeaveReqCount(IN BranchId INT, IN EmpId INT, IN RowLimit INT, IN Mode NVARCHAR(20), IN SearchString NVARCHAR(200),
  IN UserId INT)
BEGIN
  SELECT e.Id AS EmpId, e.Emp_Code AS EmpCode, CONCAT(COALESCE(e.FirstName, ''), ' ', COALESCE(e.LastName, '')) AS EmpName,
         COALESCE(SUM(r.Status = 0), 0) AS Pending, COALESCE(SUM(r.Status IN (1, 3)), 0) AS Approved,
         COALESCE(SUM(r.Status = 2), 0) AS Declined, COUNT(r.LeaveReqId) AS Total
  FROM tblEmployee e LEFT JOIN tblLeaveRequest r ON r.EmpId = e.Id
  WHERE e.Status = 1
    AND (COALESCE(BranchId, 0) = 0 OR e.Branch_Id = BranchId)
    AND (e.Branch_Id IN (SELECT ub.Branch_Id FROM tblUserBranch ub WHERE ub.Emp_Id = UserId)
         OR e.Branch_Id = (SELECT u.Branch_Id FROM tblEmployee u WHERE u.Id = UserId))
    AND (IF(Mode = 'Next', e.Id > COALESCE(EmpId, 0), COALESCE(EmpId, 0) = 0 OR e.Id = EmpId))
    AND (COALESCE(SearchString, '') = '' OR CONCAT(COALESCE(e.FirstName, ''), ' ', COALESCE(e.LastName, ''), ' ', COALESCE(e.Emp_Code, ''))
         LIKE CONCAT('%', SearchString, '%'))
  GROUP BY e.Id, e.Emp_Code, e.FirstName, e.LastName
  ORDER BY e.Id
  LIMIT RowLimit;
END //

-- Team requests: requests of the employees of the user's branch; Mode 'Next' pages on below LeaveReqId.
CREATE PROCEDURE spGetTeamLeaveReqStatus(IN UserId INT, IN LeaveReqId INT, IN RowLimit INT, IN Mode NVARCHAR(20), IN SearchString NVARCHAR(200), IN Statuses NVARCHAR(50))
BEGIN
  SELECT r.LeaveReqId, r.EmpId, e.Emp_Code AS EmpCode, CONCAT(COALESCE(e.FirstName, ''), ' ', COALESCE(e.LastName, '')) AS EmpName,
         r.LeaveId, l.Code AS LeaveCode, l.Name AS LeaveName, l.ColorCode, r.FromDate, r.ToDate, r.Days, r.Remarks, r.Status, r.RequestOn
  FROM tblLeaveRequest r
  JOIN tblEmployee e ON e.Id = r.EmpId
  LEFT JOIN tblLeave l ON l.LeaveId = r.LeaveId
  WHERE e.Branch_Id = (SELECT me.Branch_Id FROM tblEmployee me WHERE me.Id = UserId)
    AND (Mode <> 'Next' OR r.LeaveReqId < LeaveReqId)
    AND (COALESCE(Statuses, '') = '' OR FIND_IN_SET(r.Status, Statuses) > 0)
    AND (COALESCE(SearchString, '') = '' OR CONCAT(COALESCE(e.FirstName, ''), ' ', COALESCE(e.LastName, ''), ' ', COALESCE(e.Emp_Code, ''))
         LIKE CONCAT('%', SearchString, '%'))
  ORDER BY r.LeaveReqId DESC
  LIMIT RowLimit;
END //

-- Request counts of the branch of the user's employee.
CREATE PROCEDURE spGetTop1BrEmpLeaveReqCount(IN UserId INT)
BEGIN
  SELECT b.Id AS BranchId, b.Branch_Name AS BranchName, COALESCE(SUM(r.Status = 0), 0) AS Pending,
         COALESCE(SUM(r.Status IN (1, 3)), 0) AS Approved, COALESCE(SUM(r.Status = 2), 0) AS Declined
  FROM tblEmployee me
  JOIN tblBranch b ON b.Id = me.Branch_Id
  LEFT JOIN tblEmployee e ON e.Branch_Id = b.Id
  LEFT JOIN tblLeaveRequest r ON r.EmpId = e.Id
  WHERE me.Id = UserId
  GROUP BY b.Id, b.Branch_Name;
END //

-- Holiday hours (LeaveId 1)
CREATE PROCEDURE spGetDayOfWeek()
BEGIN
  SELECT COALESCE((SELECT FirstDayOfWeek FROM tblLeaveRule ORDER BY Id LIMIT 1), 'Monday') AS FirstDayOfWeek;
END //

CREATE PROCEDURE spGetBranchContractHour(IN BranchId INT)
BEGIN
  SELECT e.ContractHour FROM tblRegionELP e WHERE e.BranchId = BranchId AND e.FromDate <= NOW()
  ORDER BY e.FromDate DESC LIMIT 1;
END //

CREATE PROCEDURE spGetContractedHoursByType(IN EmpId INT)
BEGIN
  SELECT COALESCE(e.ContractHours, 0) AS ContractHours FROM tblEmployee e WHERE e.Id = EmpId;
END //

CREATE PROCEDURE spGetEmpTotalEarnHoursByEmp(IN EmpId INT)
BEGIN
  SELECT h.TotalEarnHour, h.SpentEarnHour, h.TotalConEarnHours FROM tblEmpHolidayHours h WHERE h.EmpId = EmpId;
END //

CREATE PROCEDURE spGetEmpHolidayHoursByUser(IN UserId INT)
BEGIN
  SELECT e.Id AS EmpId, e.Emp_Code AS EmpCode, CONCAT(COALESCE(e.FirstName, ''), ' ', COALESCE(e.LastName, '')) AS EmpName,
         COALESCE(h.TotalEarnHour, 0) AS TotalEarnHour, COALESCE(h.SpentEarnHour, 0) AS SpentEarnHour,
         COALESCE(h.TotalConEarnHours, 0) AS TotalConEarnHours
  FROM tblEmployee e LEFT JOIN tblEmpHolidayHours h ON h.EmpId = e.Id
  WHERE e.Id = UserId;
END //

CREATE PROCEDURE spStoreHolidaysEntitle(IN EmpId INT, IN CurrentHours DECIMAL(10,2), IN NewHours DECIMAL(10,2), IN EffFrom DATETIME, IN CreatedBy INT)
BEGIN
  INSERT INTO tblHolidayEntitleHistory (EmpId, CurrentHours, NewHours, EffectiveFrom, CreatedBy, CreatedOn)
  VALUES (EmpId, CurrentHours, NewHours, EffFrom, CreatedBy, NOW());
  INSERT INTO tblEmpHolidayHours (EmpId, TotalEarnHour) VALUES (EmpId, NewHours)
    ON DUPLICATE KEY UPDATE TotalEarnHour = NewHours;
END //

CREATE PROCEDURE spUpdateEmpSpentEarnLeave(IN EmpId INT, IN Days DECIMAL(10,2))
BEGIN
  CALL spLeaveAddSpent(EmpId, 1, -Days);
END //

-- Approval of a request: one action row; when the action is final (IsApproveAll 1) the request takes its status.
CREATE PROCEDURE spAddActLeaveReq(IN LeaveReqId INT, IN UserId INT, IN ActStatus INT, IN Remarks NVARCHAR(1000), IN IsApproveAll INT,
  IN Status INT, IN Days DECIMAL(10,2), IN EmpId INT, IN LeaveId INT, IN NewLeaveId INT, IN NewFromDate DATETIME, IN NewToDate DATETIME,
  IN NewDays DECIMAL(10,2), IN RequestOn DATETIME, IN CreatedBy INT, IN AdminStatus INT, IN ApprovalStatus INT)
BEGIN
  DECLARE vChanged INT DEFAULT 0;
  IF (SELECT r.Status FROM tblLeaveRequest r WHERE r.LeaveReqId = LeaveReqId) <> 0 THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Holiday request has already been processed';
  END IF;
  SET vChanged = IF(ActStatus = 3 AND COALESCE(NewLeaveId, 0) > 0 AND DATE(NewFromDate) > '1900-01-01', 1, 0);
  INSERT INTO tblLeaveApproval (LeaveReqId, UserId, ActStatus, Remarks, IsApproveAll, NewLeaveId, NewFromDate, NewToDate, NewDays, ActionDate)
  VALUES (LeaveReqId, UserId, ActStatus, Remarks, IsApproveAll, IF(vChanged = 1, NewLeaveId, NULL), IF(vChanged = 1, NewFromDate, NULL),
          IF(vChanged = 1, NewToDate, NULL), IF(vChanged = 1, NewDays, NULL), NOW());
  IF IsApproveAll = 1 THEN
    IF vChanged = 1 THEN
      UPDATE tblLeaveRequest SET LeaveId = NewLeaveId, FromDate = NewFromDate, ToDate = NewToDate, Days = NewDays
        WHERE tblLeaveRequest.LeaveReqId = LeaveReqId;
    END IF;
    UPDATE tblLeaveRequest SET Status = ActStatus, ApprovedOn = NOW(), ApprovedBy = UserId
      WHERE tblLeaveRequest.LeaveReqId = LeaveReqId;
    IF ActStatus IN (1, 3) THEN
      CALL spLeaveAddSpent(EmpId, IF(vChanged = 1, NewLeaveId, LeaveId), IF(vChanged = 1, NewDays, Days));
    END IF;
  END IF;
END //

-- Leave rules
CREATE PROCEDURE spAddLeaveApproval(IN LeaveReqId INT, IN UserId INT, IN ActStatus INT)
BEGIN
  INSERT INTO tblLeaveApproval (LeaveReqId, UserId, ActStatus, ActionDate) VALUES (LeaveReqId, UserId, ActStatus, NOW());
END //

CREATE PROCEDURE spUpdateLeaveRequestStatus(IN LeaveReqId INT, IN Status INT)
BEGIN
  IF Status = 4 AND NOT EXISTS (SELECT 1 FROM tblLeaveRequest r WHERE r.LeaveReqId = LeaveReqId AND r.Status IN (1, 3)) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No approved leave found to delete.';
  END IF;
  UPDATE tblLeaveRequest SET Status = Status WHERE tblLeaveRequest.LeaveReqId = LeaveReqId;
  IF ROW_COUNT() = 0 AND NOT EXISTS (SELECT 1 FROM tblLeaveRequest r WHERE r.LeaveReqId = LeaveReqId) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Leave request not found.';
  END IF;
END //

CREATE PROCEDURE spGetLeaveJobRoleId(IN EmpId INT)
BEGIN
  SELECT j.JobRole_Id AS JobRoleId FROM tblEmpJobRole j WHERE j.Emp_Id = EmpId ORDER BY j.IsDefault DESC, j.Id LIMIT 1;
END //

CREATE PROCEDURE spGetAllTypeAndPriority(IN JobRoleId INT)
BEGIN
  SELECT p.Id, p.JobRoleId, p.ApprovedBy, p.Priority FROM tblLeaveApprovalPriority p WHERE p.JobRoleId = JobRoleId ORDER BY p.Priority;
END //

CREATE PROCEDURE spGetDefAllTypeAndPriority()
BEGIN
  SELECT p.Id, p.JobRoleId, p.ApprovedBy, p.Priority FROM tblLeaveApprovalPriority p WHERE p.JobRoleId IS NULL ORDER BY p.Priority;
END //

-- Notification text for the employee about an action on a leave (MessageType 3 approved, 4 declined), stored and returned.
CREATE PROCEDURE spAddLeaveActionMessage(IN LeaveId INT, IN UserId INT, IN EmpId INT, IN FromDate DATETIME, IN ToDate DATETIME,
  IN MessageType INT, IN ToEmpId INT)
BEGIN
  DECLARE vMessage NVARCHAR(1000);
  SET vMessage = CONCAT('Your ', COALESCE((SELECT l.Name FROM tblLeave l WHERE l.LeaveId = LeaveId), 'leave'), ' request from ',
    DATE_FORMAT(FromDate, '%d-%m-%Y'), ' to ', DATE_FORMAT(ToDate, '%d-%m-%Y'), ' has been ',
    CASE MessageType WHEN 3 THEN 'approved' WHEN 4 THEN 'declined' ELSE 'updated' END, ' by ',
    COALESCE((SELECT CONCAT(u.FirstName, ' ', u.LastName) FROM tblEmployee u WHERE u.Id = UserId), 'the manager'), '.');
  INSERT INTO tblLeaveNotification (LeaveId, UserId, EmpId, ToEmpId, FromDate, ToDate, MessageType, Message, CreatedOn)
  VALUES (LeaveId, UserId, EmpId, ToEmpId, FromDate, ToDate, MessageType, vMessage, NOW());
  SELECT vMessage AS Message;
END //

-- Queues the notification mail to the employee (sent by the mailer from tblLeaveMailQueue).
CREATE PROCEDURE spAddLeaveNotifyMail(IN LeaveReqId INT, IN LeaveId INT, IN EmpId INT, IN FromDate DATETIME, IN ToDate DATETIME,
  IN Days DECIMAL(10,2), IN Remarks NVARCHAR(1000), IN MessageType INT, IN ToEmpId INT)
BEGIN
  DECLARE vEmail NVARCHAR(200);
  SELECT e.Email INTO vEmail FROM tblEmployee e WHERE e.Id = ToEmpId;
  IF COALESCE(vEmail, '') = '' THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Employee has no e-mail address.';
  END IF;
  INSERT INTO tblLeaveMailQueue (LeaveReqId, LeaveId, EmpId, ToEmpId, ToEmail, FromDate, ToDate, Days, Remarks, MessageType, CreatedOn)
  VALUES (LeaveReqId, LeaveId, EmpId, ToEmpId, vEmail, FromDate, ToDate, Days, Remarks, MessageType, NOW());
END //

CREATE PROCEDURE spAddAttReprocess(IN EmpId INT, IN AttDate DATETIME, IN Action NVARCHAR(50))
BEGIN
  INSERT INTO tblAttReprocessQueue (EmpId, AttDate, Action, CreatedOn) VALUES (EmpId, AttDate, Action, NOW());
END //
DELIMITER ;
