-- Logins, PINs, menus (modules/functions) and role access, user branch/job-role access, system parameters.
ALTER TABLE tblJobRole ADD COLUMN IF NOT EXISTS LeaveDayHour INT NULL;

CREATE TABLE tblLoginLog (
  LogId INT AUTO_INCREMENT PRIMARY KEY,
  Emp_Id INT NOT NULL,
  IpAddress NVARCHAR(100) NULL,
  LoginDate DATETIME NOT NULL
);

CREATE TABLE tblForgetPasswordLog (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Emp_Id INT NOT NULL,
  ToEmail NVARCHAR(200) NULL,
  MailBody NVARCHAR(1000) NULL,
  IpAddress NVARCHAR(100) NULL,
  CreatedOn DATETIME NOT NULL,
  Sent INT NOT NULL DEFAULT 0
);

CREATE TABLE tblModule (
  ModuleId INT PRIMARY KEY,
  ModuleName NVARCHAR(200) NOT NULL,
  ParentModuleId INT NULL,
  SortOrder INT NOT NULL DEFAULT 0
);

CREATE TABLE tblFunction (
  FunctionId INT PRIMARY KEY,
  ModuleId INT NOT NULL,
  FunctionName NVARCHAR(200) NOT NULL,
  SortOrder INT NOT NULL DEFAULT 0
);

CREATE TABLE tblRoleAcl (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Role_Id INT NOT NULL,
  FunctionId INT NOT NULL,
  Access INT NOT NULL DEFAULT 0,
  cAdd INT NOT NULL DEFAULT 0,
  Edit INT NOT NULL DEFAULT 0,
  cDelete INT NOT NULL DEFAULT 0,
  cView INT NOT NULL DEFAULT 0
);

CREATE TABLE tblUserBranch (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Emp_Id INT NOT NULL,
  Branch_Id INT NOT NULL
);

CREATE TABLE tblUserJobRole (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Emp_Id INT NOT NULL,
  JobRole_Id INT NOT NULL
);

CREATE TABLE tblSystemParameter (
  ID INT PRIMARY KEY,
  InSlot INT NULL,
  OutSlot INT NULL,
  OverTime_Status INT NOT NULL DEFAULT 0,
  TotalWorking_Days INT NOT NULL DEFAULT 5,
  FirstDayOfWeek NVARCHAR(20) NOT NULL DEFAULT 'Monday',
  AdminDUID NVARCHAR(50) NULL,
  AdminPassword NVARCHAR(200) NULL,
  SandWichRule INT NOT NULL DEFAULT 0,
  WorkingHours DECIMAL(10,2) NOT NULL DEFAULT 8,
  NI_Calc_Status INT NOT NULL DEFAULT 0,
  RequestStatus INT NOT NULL DEFAULT 0,
  HolidayDayHoursStatus INT NOT NULL DEFAULT 1,
  NightFromHours DATETIME NOT NULL DEFAULT '1900-01-01 22:00:00',
  NightToHours DATETIME NOT NULL DEFAULT '1900-01-01 06:00:00',
  isBudCostShow INT NOT NULL DEFAULT 0,
  HolidayShowFlag INT NOT NULL DEFAULT 0,
  YearStartDay INT NOT NULL DEFAULT 1,
  YearStartMonth INT NOT NULL DEFAULT 1,
  DateFormat NVARCHAR(20) NOT NULL DEFAULT 'dd/MM/yyyy',
  SiteURL NVARCHAR(500) NULL
);
INSERT INTO tblSystemParameter (ID) VALUES (1);

CREATE TABLE tblLocale (
  LocaleId INT PRIMARY KEY,
  DateFormat NVARCHAR(20) NOT NULL
);

CREATE TABLE tblActionURL (
  ActionName NVARCHAR(100) PRIMARY KEY,
  ActionURL NVARCHAR(500) NOT NULL
);
INSERT INTO tblActionURL (ActionName, ActionURL) VALUES
  ('ApproveMyReq', 'Leave/ApproveMyReq.aspx'),
  ('DeclineMyReq', 'Leave/DeclineMyReq.aspx');

CREATE TABLE tblApprovalFlow (
  FlowName NVARCHAR(100) PRIMARY KEY,
  Status INT NOT NULL DEFAULT 0
);

DELIMITER //
-- Logins.Login / CreateJsonDataHelper.GetEmpRole: Password arrives hashed (clsComman.CreateHash)
CREATE PROCEDURE GetEmpRoleAndDetails(IN EmpCode NVARCHAR(50), IN Password NVARCHAR(200))
BEGIN
  SELECT tblUser.Emp_Id, tblUser.Role_Id, tblUser.Forgot_flag,
         CONCAT_WS(' ', tblEmployee.FirstName, tblEmployee.LastName) AS EmpName, tblEmployee.Emp_Code
  FROM tblUser INNER JOIN tblEmployee ON tblEmployee.Id = tblUser.Emp_Id
  WHERE (tblEmployee.Emp_Code = EmpCode OR tblUser.UserName = EmpCode)
    AND tblUser.Password = Password AND tblUser.Status = 1;
END //

CREATE PROCEDURE spCheckUserPass(IN EmpId INT, IN Password NVARCHAR(200))
BEGIN
  SELECT tblUser.UserId, tblUser.Emp_Id, tblUser.Role_Id
  FROM tblUser WHERE tblUser.Emp_Id = EmpId AND tblUser.Password = Password AND tblUser.Status = 1;
END //

CREATE PROCEDURE spGetUserRoleAndIDFromCode(IN EmpCode NVARCHAR(50))
BEGIN
  SELECT tblUser.Emp_Id, tblUser.Role_Id
  FROM tblUser INNER JOIN tblEmployee ON tblEmployee.Id = tblUser.Emp_Id
  WHERE tblEmployee.Emp_Code = EmpCode AND tblUser.Status = 1;
END //

CREATE PROCEDURE spCheckAccId(IN AccountId INT)
BEGIN
  SELECT COUNT(*) AS Cnt FROM tblAccount WHERE tblAccount.AccountId = AccountId AND tblAccount.Status = 1;
END //

CREATE PROCEDURE spGetEmpJobRole(IN EmpId INT)
BEGIN
  SELECT COALESCE((SELECT JobRole_Id FROM tblEmpJobRole WHERE tblEmpJobRole.Emp_Id = EmpId
                   ORDER BY IsDefault DESC, Id LIMIT 1), 0) AS JobRoleId;
END //

CREATE PROCEDURE spAddLoginLogs(IN EmpId INT, IN IpAddress NVARCHAR(100))
BEGIN
  INSERT INTO tblLoginLog (Emp_Id, IpAddress, LoginDate) VALUES (EmpId, IpAddress, NOW());
END //

CREATE PROCEDURE spCheckPinGenerated(IN EmpId INT)
BEGIN
  SELECT COUNT(*) AS Cnt FROM tblUser WHERE tblUser.Emp_Id = EmpId AND tblUser.Pin IS NOT NULL;
END //

CREATE PROCEDURE spUpdateUserPin(IN EmpId INT, IN Pin INT)
BEGIN
  UPDATE tblUser SET tblUser.Pin = Pin WHERE tblUser.Emp_Id = EmpId;
  SELECT COUNT(*) AS Cnt FROM tblUser WHERE tblUser.Emp_Id = EmpId AND tblUser.Pin = Pin;
END //

CREATE PROCEDURE spCheckUserPinValid(IN EmpId INT, IN Pin INT)
BEGIN
  SELECT COUNT(*) AS Cnt FROM tblUser WHERE tblUser.Emp_Id = EmpId AND tblUser.Pin = Pin AND tblUser.Status = 1;
END //

-- New temporary password (hashed) with Forgot_flag set; the mail to send is queued in tblForgetPasswordLog
CREATE PROCEDURE spForgetPasswordReset(IN EmpCode NVARCHAR(50), IN Password NVARCHAR(200), IN TempPassword NVARCHAR(50), IN IpAddress NVARCHAR(100))
BEGIN
  DECLARE vEmpId INT DEFAULT NULL;
  DECLARE vEmail NVARCHAR(200) DEFAULT NULL;
  SELECT tblUser.Emp_Id, tblEmployee.Email INTO vEmpId, vEmail
  FROM tblUser INNER JOIN tblEmployee ON tblEmployee.Id = tblUser.Emp_Id
  WHERE (tblEmployee.Emp_Code = EmpCode OR tblUser.UserName = EmpCode) AND tblUser.Status = 1
  LIMIT 1;
  IF vEmpId IS NULL THEN
    SELECT 0 AS Result;
  ELSE
    UPDATE tblUser SET tblUser.Password = Password, tblUser.Forgot_flag = 1 WHERE tblUser.Emp_Id = vEmpId;
    INSERT INTO tblForgetPasswordLog (Emp_Id, ToEmail, MailBody, IpAddress, CreatedOn)
    VALUES (vEmpId, vEmail, CONCAT('Your temporary password is ', TempPassword), IpAddress, NOW());
    SELECT 1 AS Result;
  END IF;
END //

-- Systems.System
CREATE PROCEDURE spUpdateEmpPassword(IN EmpId INT, IN Password NVARCHAR(200))
BEGIN
  UPDATE tblUser SET tblUser.Password = Password, tblUser.Forgot_flag = 0 WHERE tblUser.Emp_Id = EmpId;
  SELECT COUNT(*) AS Cnt FROM tblUser WHERE tblUser.Emp_Id = EmpId AND tblUser.Password = Password;
END //

-- 1 = leave in days, 2 = in hours: the employee's job role setting, else the system parameter
CREATE PROCEDURE spGetJRLeaveDayHourStatus(IN EmpId INT)
BEGIN
  SELECT COALESCE(
    (SELECT tblJobRole.LeaveDayHour FROM tblEmpJobRole INNER JOIN tblJobRole ON tblJobRole.Id = tblEmpJobRole.JobRole_Id
     WHERE tblEmpJobRole.Emp_Id = EmpId AND tblJobRole.LeaveDayHour IS NOT NULL
     ORDER BY tblEmpJobRole.IsDefault DESC, tblEmpJobRole.Id LIMIT 1),
    (SELECT HolidayDayHoursStatus FROM tblSystemParameter ORDER BY ID LIMIT 1)) AS LeaveDayHour;
END //

-- User branch / job-role access
CREATE PROCEDURE spGetUserBranch(IN UserId INT)
BEGIN
  SELECT tblBranch.Id AS BranchId, tblBranch.Branch_Name AS BranchName, tblBranch.Branch_Code AS BranchCode
  FROM tblUserBranch INNER JOIN tblBranch ON tblBranch.Id = tblUserBranch.Branch_Id
  WHERE tblUserBranch.Emp_Id = UserId AND tblBranch.Status = 1
  ORDER BY tblBranch.Id;
END //

CREATE PROCEDURE spCheckUserBranchAccess(IN UserId INT, IN BranchId INT)
BEGIN
  SELECT COUNT(*) AS Cnt FROM tblUserBranch
  WHERE tblUserBranch.Emp_Id = UserId AND tblUserBranch.Branch_Id = BranchId;
END //

CREATE PROCEDURE spGetUserJobRole(IN UserId INT)
BEGIN
  SELECT tblUserJobRole.JobRole_Id AS JobRoleId FROM tblUserJobRole
  WHERE tblUserJobRole.Emp_Id = UserId ORDER BY tblUserJobRole.JobRole_Id;
END //

-- Menus and role access
CREATE PROCEDURE spGetShowTimeModules(IN RoleId INT)
BEGIN
  SELECT m.ModuleId, m.ModuleName FROM tblModule m
  WHERE (m.ParentModuleId IS NULL OR m.ParentModuleId = 0)
    AND EXISTS (SELECT 1 FROM tblFunction f INNER JOIN tblRoleAcl a ON a.FunctionId = f.FunctionId
                LEFT JOIN tblModule g ON g.ModuleId = f.ModuleId
                WHERE a.Role_Id = RoleId AND a.Access = 1
                  AND (f.ModuleId = m.ModuleId OR g.ParentModuleId = m.ModuleId))
  ORDER BY m.SortOrder, m.ModuleId;
END //

CREATE PROCEDURE spGetShowTimeGroup(IN RoleId INT, IN ModuleId INT)
BEGIN
  SELECT g.ModuleId, g.ModuleName FROM tblModule g
  WHERE g.ParentModuleId = ModuleId
    AND EXISTS (SELECT 1 FROM tblFunction f INNER JOIN tblRoleAcl a ON a.FunctionId = f.FunctionId
                WHERE a.Role_Id = RoleId AND a.Access = 1 AND f.ModuleId = g.ModuleId)
  ORDER BY g.SortOrder, g.ModuleId;
END //

-- also read by CreateJsonDataHelper.GetShowTimeFunctions
CREATE PROCEDURE spGetShowRoleFunction(IN vRoleId BIGINT, IN vModuleId BIGINT)
BEGIN
  SELECT a.Role_Id AS RoleId, m.ModuleId, m.ModuleName, f.FunctionId, f.FunctionName AS Name,
         a.Access, a.cAdd, a.Edit, a.cDelete
  FROM tblFunction f INNER JOIN tblModule m ON m.ModuleId = f.ModuleId
  INNER JOIN tblRoleAcl a ON a.FunctionId = f.FunctionId
  WHERE a.Role_Id = vRoleId AND f.ModuleId = vModuleId AND a.Access = 1
  ORDER BY f.SortOrder, f.FunctionId;
END //

CREATE PROCEDURE spCheckDeleteAccess(IN RoleId INT, IN ModuleId INT)
BEGIN
  SELECT COUNT(*) AS Cnt FROM tblFunction f INNER JOIN tblRoleAcl a ON a.FunctionId = f.FunctionId
  WHERE a.Role_Id = RoleId AND f.ModuleId = ModuleId AND a.cDelete = 1;
END //

CREATE PROCEDURE spGetAclFunctions(IN RoleId INT, IN ModuleId INT)
BEGIN
  SELECT f.FunctionId, f.FunctionName, a.Access, a.cAdd, a.Edit, a.cDelete, a.cView
  FROM tblFunction f INNER JOIN tblRoleAcl a ON a.FunctionId = f.FunctionId
  WHERE a.Role_Id = RoleId AND f.ModuleId = ModuleId AND a.Access = 1
  ORDER BY f.SortOrder, f.FunctionId;
END //

-- CreateJsonDataHelper.GetAccessFunctinName: FunctionId of an accessible function by name, 0 if none
CREATE PROCEDURE GetFunctionNameByAccess(IN RoleId BIGINT, IN FunctionName NVARCHAR(50))
BEGIN
  SELECT COALESCE((SELECT f.FunctionId FROM tblFunction f INNER JOIN tblRoleAcl a ON a.FunctionId = f.FunctionId
                   WHERE a.Role_Id = RoleId AND f.FunctionName = FunctionName AND a.Access = 1
                   ORDER BY f.FunctionId LIMIT 1), 0) AS FunctionId;
END //

CREATE PROCEDURE spCheckRoleAcl(IN RoleId INT, IN ModuleId INT, IN AclType NVARCHAR(20), IN FunctionId INT)
BEGIN
  SELECT COUNT(*) AS Cnt FROM tblFunction f INNER JOIN tblRoleAcl a ON a.FunctionId = f.FunctionId
  WHERE a.Role_Id = RoleId AND f.ModuleId = ModuleId AND f.FunctionId = FunctionId
    AND CASE AclType WHEN 'Add' THEN a.cAdd WHEN 'Edit' THEN a.Edit WHEN 'Delete' THEN a.cDelete
                     WHEN 'View' THEN a.cView ELSE a.Access END = 1;
END //

CREATE PROCEDURE spGetUserAccessDetails(IN UserId INT, IN FunctionIds NVARCHAR(1000))
BEGIN
  SELECT f.FunctionId, f.FunctionName, a.Access, a.cAdd AS `Add`, a.Edit, a.cDelete AS `Delete`, a.cView AS `View`
  FROM tblUser u INNER JOIN tblRoleAcl a ON a.Role_Id = u.Role_Id
  INNER JOIN tblFunction f ON f.FunctionId = a.FunctionId
  WHERE u.Emp_Id = UserId AND FIND_IN_SET(f.FunctionId, FunctionIds) > 0
  ORDER BY f.FunctionId;
END //

-- System parameters (also read by CreateJsonDataHelper.GetSysParameters)
CREATE PROCEDURE spGetSystemParameters()
BEGIN
  SELECT ID, InSlot, OutSlot, OverTime_Status, TotalWorking_Days, FirstDayOfWeek, AdminDUID, AdminPassword,
         SandWichRule, WorkingHours, NI_Calc_Status, RequestStatus, HolidayDayHoursStatus,
         NightFromHours, NightToHours, isBudCostShow
  FROM tblSystemParameter ORDER BY ID LIMIT 1;
END //

CREATE PROCEDURE spGetSysParamForSchedule()
BEGIN
  SELECT RequestStatus, NI_Calc_Status, HolidayShowFlag, isBudCostShow
  FROM tblSystemParameter ORDER BY ID LIMIT 1;
END //

CREATE PROCEDURE spGetFirstDayOfWeek()
BEGIN
  SELECT FirstDayOfWeek FROM tblSystemParameter ORDER BY ID LIMIT 1;
END //

-- clsComman
CREATE PROCEDURE spGetStartDateOfYear()
BEGIN
  DECLARE vDate DATE;
  SELECT MAKEDATE(YEAR(CURDATE()), 1) + INTERVAL (YearStartMonth - 1) MONTH + INTERVAL (YearStartDay - 1) DAY
    INTO vDate FROM tblSystemParameter ORDER BY ID LIMIT 1;
  IF vDate > CURDATE() THEN
    SET vDate = vDate - INTERVAL 1 YEAR;
  END IF;
  SELECT CAST(vDate AS DATETIME) AS StartDate;
END //

CREATE PROCEDURE spGetDateFormate(IN LocaleId INT)
BEGIN
  SELECT COALESCE((SELECT tblLocale.DateFormat FROM tblLocale WHERE tblLocale.LocaleId = LocaleId),
                  (SELECT tblSystemParameter.DateFormat FROM tblSystemParameter ORDER BY ID LIMIT 1)) AS DateFormat;
END //

CREATE PROCEDURE spGetSiteURL()
BEGIN
  SELECT COALESCE(SiteURL, '') AS SiteURL FROM tblSystemParameter ORDER BY ID LIMIT 1;
END //

CREATE PROCEDURE spGetActionURL(IN ActionName NVARCHAR(100))
BEGIN
  SELECT tblActionURL.ActionURL FROM tblActionURL WHERE tblActionURL.ActionName = ActionName;
END //

CREATE PROCEDURE spGetApprovalFlowStatus(IN FlowName NVARCHAR(100))
BEGIN
  SELECT COALESCE((SELECT tblApprovalFlow.Status FROM tblApprovalFlow WHERE tblApprovalFlow.FlowName = FlowName), 0) AS Status;
END //

CREATE PROCEDURE spGetTimeZoneUsingBranchId(IN BranchId INT)
BEGIN
  SELECT COALESCE(tblBranch.TimeZone, '') AS TimeZone FROM tblBranch WHERE tblBranch.Id = BranchId;
END //
DELIMITER ;

DELIMITER //
-- Controller.EmployeeControllerI: own personal details from the app; NULL keeps the stored value
CREATE PROCEDURE spSaveEmpPersonalDetails(IN EmpId INT, IN FirstName NVARCHAR(100), IN LastName NVARCHAR(100),
  IN Per_Address NVARCHAR(500), IN Email NVARCHAR(200), IN PostCode NVARCHAR(20), IN Telephone NVARCHAR(50),
  IN Mobile NVARCHAR(50), IN Nationality NVARCHAR(100))
BEGIN
  UPDATE tblEmployee SET
    tblEmployee.FirstName = COALESCE(FirstName, tblEmployee.FirstName),
    tblEmployee.LastName = COALESCE(LastName, tblEmployee.LastName),
    tblEmployee.Per_Address = COALESCE(Per_Address, tblEmployee.Per_Address),
    tblEmployee.Email = COALESCE(Email, tblEmployee.Email),
    tblEmployee.PostCode = COALESCE(PostCode, tblEmployee.PostCode),
    tblEmployee.Telephone = COALESCE(Telephone, tblEmployee.Telephone),
    tblEmployee.Mobile = COALESCE(Mobile, tblEmployee.Mobile),
    tblEmployee.Nationality = COALESCE(Nationality, tblEmployee.Nationality)
  WHERE tblEmployee.Id = EmpId;
END //
DELIMITER ;
