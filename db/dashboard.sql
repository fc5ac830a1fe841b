-- Dashboard: the widget catalogue, the widgets on each employee's dashboard, the branches an employee follows in Live Attendance.
CREATE TABLE tblWidgetMaster (
  Wg_Id INT AUTO_INCREMENT PRIMARY KEY,
  Name NVARCHAR(100) NOT NULL,
  No_Of_Tiles INT NOT NULL DEFAULT 1,
  Type NVARCHAR(50) NULL
);
-- widget 2 is the notification list (wcfNotification reads its settings by that id)
INSERT INTO tblWidgetMaster (Wg_Id, Name, No_Of_Tiles, Type) VALUES (2, 'Notification', 1, 'list');

-- Tiles: "BlockNo,NoOfTiles,StartPosition"; Setting: "RefreshSeconds,BranchId,DatePeriodType"
CREATE TABLE tblEmpDashBoard (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Emp_Id INT NOT NULL,
  Wg_Id INT NOT NULL,
  Tiles NVARCHAR(50) NOT NULL,
  Setting NVARCHAR(50) NOT NULL
);

CREATE TABLE tblLASetting (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Emp_Id INT NOT NULL,
  Branch_Id INT NOT NULL
);

DELIMITER //
-- ---------------------------------------------------------------- DashBoards.DashBoard
CREATE PROCEDURE spGetEmployeeDashBoardInfo(IN UserId INT)
BEGIN
  SELECT d.Wg_Id, d.Tiles, d.Setting, w.Name, w.Type
  FROM tblEmpDashBoard d JOIN tblWidgetMaster w ON w.Wg_Id = d.Wg_Id
  WHERE d.Emp_Id = UserId
  ORDER BY d.Id;
END //

CREATE PROCEDURE spGetWidgetMasterInfo(IN WidgetId INT)
BEGIN
  SELECT w.Wg_Id, w.Name, w.No_Of_Tiles, w.Type FROM tblWidgetMaster w WHERE w.Wg_Id = WidgetId;
END //

CREATE PROCEDURE spDeleteEmployeeDashBoard(IN UserId INT, IN WGId INT)
BEGIN
  DELETE FROM tblEmpDashBoard WHERE tblEmpDashBoard.Emp_Id = UserId AND tblEmpDashBoard.Wg_Id = WGId;
END //

CREATE PROCEDURE spGetEmpLABranch(IN UserId INT)
BEGIN
  SELECT b.Id AS BranchId, b.Branch_Code AS BranchCode, b.Branch_Name AS BranchName
  FROM tblLASetting s JOIN tblBranch b ON b.Id = s.Branch_Id
  WHERE s.Emp_Id = UserId
  ORDER BY b.Branch_Name, b.Id;
END //

-- replaces the employee's Live Attendance branches by the branches of the comma-separated list
CREATE PROCEDURE spAddLASettings(IN UserId INT, IN BranchCSV NVARCHAR(4000))
BEGIN
  DELETE FROM tblLASetting WHERE tblLASetting.Emp_Id = UserId;
  INSERT INTO tblLASetting (Emp_Id, Branch_Id)
  SELECT UserId, b.Id FROM tblBranch b WHERE FIND_IN_SET(b.Id, REPLACE(IFNULL(BranchCSV, ''), ' ', '')) > 0;
END //

-- Live Attendance of a branch on a day: scheduled (a shift, not a week off), present (clocked in), in the branch now, absent (scheduled, not present)
CREATE PROCEDURE spGetLASettingsByDate(IN BranchId INT, IN FromDate DATETIME)
BEGIN
  SELECT b.Branch_Name AS BranchName,
    (SELECT COUNT(DISTINCT s.EmpId) FROM tblEmpShift s JOIN tblEmployee e ON e.Id = s.EmpId
      WHERE s.ShiftDate = DATE(FromDate) AND s.WeekOff = 0 AND IFNULL(s.BranchId, e.Branch_Id) = BranchId) AS Scheduled,
    (SELECT COUNT(DISTINCT a.Emp_Id) FROM tblAttendanceRegister a
      WHERE a.Branch_Id = BranchId AND DATE(a.Attendance_Date) = DATE(FromDate) AND a.AttStatus = 'P' AND a.InTime IS NOT NULL) AS Present,
    (SELECT COUNT(DISTINCT a.Emp_Id) FROM tblAttendanceRegister a
      WHERE a.Branch_Id = BranchId AND DATE(a.Attendance_Date) = DATE(FromDate) AND a.AttStatus = 'P' AND a.InTime IS NOT NULL
        AND a.OutTime IS NULL) AS InBranch,
    (SELECT COUNT(DISTINCT s.EmpId) FROM tblEmpShift s JOIN tblEmployee e ON e.Id = s.EmpId
      WHERE s.ShiftDate = DATE(FromDate) AND s.WeekOff = 0 AND IFNULL(s.BranchId, e.Branch_Id) = BranchId
        AND NOT EXISTS (SELECT 1 FROM tblAttendanceRegister a WHERE a.Emp_Id = s.EmpId AND DATE(a.Attendance_Date) = DATE(FromDate)
                          AND a.AttStatus = 'P' AND a.InTime IS NOT NULL)) AS Absent
  FROM tblBranch b WHERE b.Id = BranchId;
END //

-- days of the employee's attendance register by status: present (P, POH), absent (A), holiday (H, L)
CREATE PROCEDURE spGetEmpAttendDetailsCount(IN EmpId INT, IN FromDate DATETIME, IN ToDate DATETIME)
BEGIN
  SELECT COUNT(DISTINCT CASE WHEN a.AttStatus IN ('P', 'POH') THEN DATE(a.Attendance_Date) END) AS Present,
         COUNT(DISTINCT CASE WHEN a.AttStatus = 'A' THEN DATE(a.Attendance_Date) END) AS Absent,
         COUNT(DISTINCT CASE WHEN a.AttStatus IN ('H', 'L') THEN DATE(a.Attendance_Date) END) AS Holiday
  FROM tblAttendanceRegister a
  WHERE a.Emp_Id = EmpId AND DATE(a.Attendance_Date) BETWEEN DATE(FromDate) AND DATE(ToDate);
END //
DELIMITER ;
