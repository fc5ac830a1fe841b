-- Employees and the organisation: employee details, transfers, multi-branch, immigration and right-to-work
-- documents, minimum wage, branches, companies, departments and the attendance register.
ALTER TABLE tblEmployee ADD COLUMN IF NOT EXISTS Old_Emp_Code NVARCHAR(50) NULL;
ALTER TABLE tblEmployee ADD COLUMN IF NOT EXISTS DOL DATETIME NULL;
ALTER TABLE tblEmployee ADD COLUMN IF NOT EXISTS Pay_Pattern_Id INT NOT NULL DEFAULT 1;
ALTER TABLE tblEmployee ADD COLUMN IF NOT EXISTS Pay_Pattern NVARCHAR(50) NOT NULL DEFAULT 'Hourly';
ALTER TABLE tblEmployee ADD COLUMN IF NOT EXISTS NI_CategoryLetter NVARCHAR(2) NOT NULL DEFAULT 'A';
ALTER TABLE tblEmployee ADD COLUMN IF NOT EXISTS ContractHours DECIMAL(18,2) NOT NULL DEFAULT 0;

ALTER TABLE tblJobRole ADD COLUMN IF NOT EXISTS IsCustom INT NOT NULL DEFAULT 0;

ALTER TABLE tblBranch ADD COLUMN IF NOT EXISTS Region_Id INT NULL;
ALTER TABLE tblBranch ADD COLUMN IF NOT EXISTS Latitude NVARCHAR(50) NULL;
ALTER TABLE tblBranch ADD COLUMN IF NOT EXISTS Logitude NVARCHAR(50) NULL;
ALTER TABLE tblBranch ADD COLUMN IF NOT EXISTS Manager_Id INT NULL;

ALTER TABLE tblCompany ADD COLUMN IF NOT EXISTS Currency NVARCHAR(10) NULL;

CREATE TABLE tblBranchRegion (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Region NVARCHAR(200) NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE tblEmpTransfer (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Emp_Id INT NOT NULL,
  TransferDate DATETIME NULL,
  Old_BranchId INT NULL,
  New_BranchId INT NULL,
  Old_DUID INT NULL,
  New_DUID INT NULL,
  TransferBy INT NULL,
  ApprovedOn DATETIME NULL
);

CREATE TABLE tblEmpMultiBranch (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Emp_Id INT NOT NULL,
  Branch_Id INT NOT NULL,
  FromDate DATETIME NULL,
  ToDate DATETIME NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE tblEmpImmigration (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Emp_Id INT NOT NULL,
  WorkPermit INT NOT NULL DEFAULT 0,
  CitizenshipStatus INT NOT NULL DEFAULT 0,
  EEAPassId NVARCHAR(50) NULL,
  RequiredDoc INT NOT NULL DEFAULT 0,
  OtherDoc INT NOT NULL DEFAULT 0,
  PassNo NVARCHAR(50) NULL,
  PassIssueDate DATETIME NULL,
  PassExpireDate DATETIME NULL,
  IssueCountry NVARCHAR(100) NULL,
  VisaType NVARCHAR(100) NULL,
  VisaNum NVARCHAR(50) NULL,
  VisaIssueDate DATETIME NULL,
  VisaExpireDate DATETIME NULL,
  VisaDoc NVARCHAR(500) NULL,
  IdCardDoc NVARCHAR(500) NULL,
  IdCardVal NVARCHAR(100) NULL,
  NICardDoc NVARCHAR(500) NULL,
  NIcardVal NVARCHAR(100) NULL,
  OtherDocument NVARCHAR(500) NULL,
  OtherVal NVARCHAR(100) NULL
);

-- DetailsType: 1 = passport, 2 = national identity card
CREATE TABLE tblEmpWorkPermitDetails (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Emp_Id INT NOT NULL,
  DetailsType INT NOT NULL,
  DocNo NVARCHAR(100) NULL,
  IssueDate DATETIME NULL,
  ExpiryDate DATETIME NULL
);

-- Right-to-work check (List A / List B group 1 and 2 questions, step 2 and step 3 checks)
CREATE TABLE tblEmpCompliance (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Emp_Id INT NOT NULL,
  DOC DATETIME NULL,
  CheckType INT NOT NULL DEFAULT 0,
  LAS1 INT NOT NULL DEFAULT 0, LAS2 INT NOT NULL DEFAULT 0, LAS3 INT NOT NULL DEFAULT 0, LAS4 INT NOT NULL DEFAULT 0,
  LAS5 INT NOT NULL DEFAULT 0, LAS6 INT NOT NULL DEFAULT 0, LAS7 INT NOT NULL DEFAULT 0, LAS8 INT NOT NULL DEFAULT 0,
  LAS9 INT NOT NULL DEFAULT 0, LAS10 INT NOT NULL DEFAULT 0,
  LBG1S1 INT NOT NULL DEFAULT 0, LBG1S2 INT NOT NULL DEFAULT 0, LBG1S3 INT NOT NULL DEFAULT 0, LBG1S4 INT NOT NULL DEFAULT 0,
  LBG2S1 INT NOT NULL DEFAULT 0, LBG2S2 INT NOT NULL DEFAULT 0, LBG2S3 INT NOT NULL DEFAULT 0,
  S2CS1 INT NOT NULL DEFAULT 0, S2CS2 INT NOT NULL DEFAULT 0, S2CS3 INT NOT NULL DEFAULT 0,
  S2CS4 INT NOT NULL DEFAULT 0, S2CS5 INT NOT NULL DEFAULT 0, S2CS6 INT NOT NULL DEFAULT 0,
  S3CS1 INT NOT NULL DEFAULT 0, S3CS2 INT NOT NULL DEFAULT 0,
  ExcuseListAStatus INT NOT NULL DEFAULT 0,
  ExcuseListBG1Status INT NOT NULL DEFAULT 0,
  ExcuseListBG2Status INT NOT NULL DEFAULT 0,
  FollowUPDate DATETIME NULL,
  List INT NOT NULL DEFAULT 0
);

-- National minimum wage by age band
CREATE TABLE tblMinimumWage (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  AgeFrom INT NOT NULL,
  AgeTo INT NOT NULL,
  WageRate DECIMAL(18,2) NOT NULL,
  EffectiveFrom DATETIME NOT NULL
);

-- Attendance register: one row per employee, day and shift worked
CREATE TABLE tblAttendanceRegister (
  AttRegId INT AUTO_INCREMENT PRIMARY KEY,
  Emp_Id INT NOT NULL,
  Branch_Id INT NULL,
  Attendance_Date DATETIME NOT NULL,
  AttStatus NVARCHAR(10) NOT NULL DEFAULT 'P',
  Shift_Id INT NULL,
  JobRole_Id INT NULL,
  InTime DATETIME NULL,
  OutTime DATETIME NULL,
  ApproveStatus INT NOT NULL DEFAULT 0,
  ApprovedBy INT NULL,
  ApprovedOn DATETIME NULL,
  CreatedBy INT NULL,
  CreatedOn DATETIME NULL
);

DELIMITER //
-- ---------------------------------------------------------------- Employees.Employee / EmployeeI
CREATE PROCEDURE spEmpGetBranchIdByEmpId(IN EmpId INT)
BEGIN
  SELECT IFNULL(tblEmployee.Branch_Id, 0) AS BranchId FROM tblEmployee WHERE tblEmployee.Id = EmpId;
END //

CREATE PROCEDURE spEmpGetEmployeeDetails(IN EmpId INT)
BEGIN
  SELECT e.Id AS EmpId, e.Emp_Code AS EmpCode, e.FirstName, e.LastName,
         IFNULL(e.Branch_Id, 0) AS BranchId, b.Branch_Code AS BranchCode, b.Branch_Name AS BranchName,
         IFNULL(e.Dept_Id, 0) AS DeptId, d.Department AS DeptName,
         IFNULL(e.Designation_Id, 0) AS DesId, j.JobRoleName AS DesName,
         DATE_FORMAT(IFNULL(e.DOJ, TIMESTAMP('1900-01-01')), '%d-%m-%Y') AS DOJ,
         IFNULL(e.ImageName, '') AS EmpImg, e.Status AS EmpStatus
  FROM tblEmployee e
  LEFT JOIN tblBranch b ON b.Id = e.Branch_Id
  LEFT JOIN tblDepartment d ON d.Id = e.Dept_Id
  LEFT JOIN tblJobRole j ON j.Id = e.Designation_Id
  WHERE e.Id = EmpId;
END //

CREATE PROCEDURE spEmpGetEmpCodeFromName(IN vLike NVARCHAR(200), IN UserId INT)
BEGIN
  SELECT e.Id AS EmpId, e.Emp_Code AS EmpCode, CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) AS EmpName
  FROM tblEmployee e
  WHERE e.Status <> 0
    AND (CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) LIKE CONCAT('%', IFNULL(vLike, ''), '%')
         OR e.Emp_Code LIKE CONCAT('%', IFNULL(vLike, ''), '%'))
  ORDER BY e.FirstName, e.LastName;
END //

-- read by GaldaLia.CreateJsonDataHelper.GetEmpTransferDetails
CREATE PROCEDURE spGetEmpTransferDetails(IN vEmpId BIGINT)
BEGIN
  SELECT e.Id AS Emp_Id, e.FirstName, e.LastName, e.Emp_Code,
         IFNULL(e.Branch_Id, 0) AS Branch_Id, b.Branch_Code, b.Branch_Name,
         IFNULL((SELECT t.New_DUID FROM tblEmpTransfer t WHERE t.Emp_Id = e.Id ORDER BY t.TransferDate DESC, t.Id DESC LIMIT 1), 0) AS DUID,
         IFNULL(e.Dept_Id, 0) AS Dept_Id, d.Department, IFNULL(e.Designation_Id, 0) AS Designation_Id, j.JobRoleName AS RoleName,
         IFNULL(e.ImageName, '') AS ImageName, IFNULL(e.DOJ, TIMESTAMP('1900-01-01')) AS DOJ,
         IFNULL((SELECT r.PayRate FROM tblEmpJobRole r WHERE r.Emp_Id = e.Id ORDER BY r.IsDefault DESC, r.Id LIMIT 1), 0) AS PayRate,
         IFNULL(e.DOB, TIMESTAMP('1900-01-01')) AS DOB, e.Pay_Pattern
  FROM tblEmployee e
  LEFT JOIN tblBranch b ON b.Id = e.Branch_Id
  LEFT JOIN tblDepartment d ON d.Id = e.Dept_Id
  LEFT JOIN tblJobRole j ON j.Id = e.Designation_Id
  WHERE e.Id = vEmpId;
END //

CREATE PROCEDURE spEmpGetEmployeeForBranchHours(IN BranchXml NVARCHAR(4000), IN FromDate DATETIME, IN ToDate DATETIME, IN UserId INT)
BEGIN
  DECLARE vBranchIds NVARCHAR(4000);
  SET vBranchIds = REPLACE(TRIM(ExtractValue(BranchXml, '/Branch/id')), ' ', ',');
  SELECT e.Id AS EmpId, e.Emp_Code AS EmpCode, e.FirstName, e.LastName, e.Branch_Id AS BranchId
  FROM tblEmployee e
  WHERE FIND_IN_SET(e.Branch_Id, vBranchIds) > 0
    AND (e.DOJ IS NULL OR e.DOJ <= ToDate)
    AND (e.Status <> 0 OR e.DOL >= FromDate)
  ORDER BY e.Id;
END //

-- read by GaldaLia.CreateJsonDataHelper.GetEmployeePayRate and GetMinimumWageByBranch
CREATE PROCEDURE spGetEmployeePayRate(IN vEmpId BIGINT)
BEGIN
  SELECT e.Pay_Pattern, IFNULL(e.Branch_Id, 0) AS Branch_Id, IFNULL(e.DOB, TIMESTAMP('1900-01-01')) AS DOB,
         IFNULL((SELECT r.PayRate FROM tblEmpJobRole r WHERE r.Emp_Id = e.Id ORDER BY r.IsDefault DESC, r.Id LIMIT 1), 0) AS Pay_Rate
  FROM tblEmployee e WHERE e.Id = vEmpId;
END //

CREATE PROCEDURE spGetMinimumWageByBranchIdEmpId(IN BranchId INT, IN EmpId INT, IN vStartDate DATETIME, IN vEndDate DATETIME,
  OUT WageRate DECIMAL(18,2))
BEGIN
  DECLARE vAge INT;
  SELECT TIMESTAMPDIFF(YEAR, tblEmployee.DOB, vStartDate) INTO vAge FROM tblEmployee WHERE tblEmployee.Id = EmpId;
  SET WageRate = IFNULL((SELECT w.WageRate FROM tblMinimumWage w
                         WHERE vAge BETWEEN w.AgeFrom AND w.AgeTo AND w.EffectiveFrom <= vStartDate
                         ORDER BY w.EffectiveFrom DESC LIMIT 1), 0);
END //

CREATE PROCEDURE spEmpGetMinimumWageRate(IN BranchId INT, IN EmpId INT, IN WageType INT, IN DOB DATETIME)
BEGIN
  DECLARE vAge INT;
  SET vAge = TIMESTAMPDIFF(YEAR, DOB, CURDATE());
  SELECT IFNULL((SELECT w.WageRate FROM tblMinimumWage w
                 WHERE vAge BETWEEN w.AgeFrom AND w.AgeTo AND w.EffectiveFrom <= CURDATE()
                 ORDER BY w.EffectiveFrom DESC LIMIT 1), 0) AS WageRate;
END //

CREATE PROCEDURE spEmpGetOldEmpCode(IN EmpId INT)
BEGIN
  SELECT IFNULL(tblEmployee.Old_Emp_Code, '') AS OldEmpCode FROM tblEmployee WHERE tblEmployee.Id = EmpId;
END //

-- Employees for the schedule/attendance week: BranchIds '0' = every branch, EmpId 0 = every employee,
-- Status 0 = leavers, otherwise current employees.
CREATE PROCEDURE spEmpGetScheduleEmployees(IN BranchIds NVARCHAR(4000), IN EmpId INT, IN Mode NVARCHAR(20), IN Search NVARCHAR(200),
  IN SortCol NVARCHAR(50), IN Status INT, IN UserId INT, IN FromDate DATETIME, IN ToDate DATETIME)
BEGIN
  SELECT e.Id AS EmpId, e.FirstName, e.LastName, e.Emp_Code AS EmpCode, IFNULL(e.ImageName, '') AS EmpImg,
         e.Email, e.Mobile, IFNULL(e.DOJ, TIMESTAMP('1900-01-01')) AS DOJ,
         IFNULL(e.Branch_Id, 0) AS BranchId, b.Branch_Name AS BranchName, b.Branch_Code AS BranchCode,
         IFNULL(e.Dept_Id, 0) AS DeptId, d.Department AS DeptName,
         IFNULL(r.PayRate, 0) AS PayRate, e.Pay_Pattern,
         IFNULL(e.Designation_Id, 0) AS DesId, des.JobRoleName AS DesName, e.Status AS EmpStatus,
         j.JobRoleName AS JobRole, IFNULL(r.JobRole_Id, 0) AS JobRoleId, IFNULL(j.IsCustom, 0) AS CustomJobRole,
         e.Gendar AS Gender, e.Telephone, IFNULL(e.DOB, TIMESTAMP('1900-01-01')) AS DOB
  FROM tblEmployee e
  LEFT JOIN tblBranch b ON b.Id = e.Branch_Id
  LEFT JOIN tblDepartment d ON d.Id = e.Dept_Id
  LEFT JOIN tblJobRole des ON des.Id = e.Designation_Id
  LEFT JOIN tblEmpJobRole r ON r.Id = (SELECT r2.Id FROM tblEmpJobRole r2 WHERE r2.Emp_Id = e.Id ORDER BY r2.IsDefault DESC, r2.Id LIMIT 1)
  LEFT JOIN tblJobRole j ON j.Id = r.JobRole_Id
  WHERE (IFNULL(BranchIds, '0') = '0' OR FIND_IN_SET(e.Branch_Id, BranchIds) > 0)
    AND (IFNULL(EmpId, 0) = 0 OR e.Id = EmpId)
    AND ((Status = 0 AND e.Status = 0) OR (Status <> 0 AND e.Status <> 0))
    AND (IFNULL(Search, '') = '' OR CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) LIKE CONCAT('%', Search, '%')
         OR e.Emp_Code LIKE CONCAT('%', Search, '%'))
    AND (ToDate IS NULL OR e.DOJ IS NULL OR e.DOJ <= ToDate)
  ORDER BY CASE SortCol WHEN 'EmpCode' THEN e.Emp_Code WHEN 'LastName' THEN e.LastName ELSE e.FirstName END, e.Id;
END //

CREATE PROCEDURE spEmpTotalBranchEmployees(IN BranchIds NVARCHAR(4000), IN Search NVARCHAR(200), IN Status INT, IN UserId INT)
BEGIN
  SELECT COUNT(*) AS EmpCount FROM tblEmployee e
  WHERE (IFNULL(BranchIds, '0') = '0' OR FIND_IN_SET(e.Branch_Id, BranchIds) > 0)
    AND ((Status = 0 AND e.Status = 0) OR (Status <> 0 AND e.Status <> 0))
    AND (IFNULL(Search, '') = '' OR CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) LIKE CONCAT('%', Search, '%')
         OR e.Emp_Code LIKE CONCAT('%', Search, '%'));
END //

-- ---------------------------------------------------------------- Employees.EmpImmigration
CREATE PROCEDURE spGetEmpImmigrationDetails(IN EmpId INT)
BEGIN
  SELECT i.WorkPermit, i.CitizenshipStatus, IFNULL(i.EEAPassId, '') AS EEAPassId, i.RequiredDoc, i.OtherDoc,
         IFNULL(i.PassNo, '') AS PassNo, IFNULL(i.PassIssueDate, TIMESTAMP('1900-01-01')) AS PassIssueDate,
         IFNULL(i.PassExpireDate, TIMESTAMP('1900-01-01')) AS PassExpireDate, IFNULL(i.IssueCountry, '') AS IssueCountry,
         IFNULL(i.VisaType, '') AS VisaType, IFNULL(i.VisaNum, '') AS VisaNum,
         IFNULL(i.VisaIssueDate, TIMESTAMP('1900-01-01')) AS VisaIssueDate, IFNULL(i.VisaExpireDate, TIMESTAMP('1900-01-01')) AS VisaExpireDate,
         IFNULL(i.VisaDoc, '') AS VisaDoc, IFNULL(i.IdCardDoc, '') AS IdCardDoc, IFNULL(i.IdCardVal, '') AS IdCardVal,
         IFNULL(i.NICardDoc, '') AS NICardDoc, IFNULL(i.NIcardVal, '') AS NIcardVal,
         IFNULL(i.OtherDocument, '') AS OtherDocument, IFNULL(i.OtherVal, '') AS OtherVal
  FROM tblEmpImmigration i WHERE i.Emp_Id = EmpId
  ORDER BY i.Id DESC LIMIT 1;
END //

CREATE PROCEDURE spGetEmpWorkPermitDetails(IN EmpId INT)
BEGIN
  SELECT w.Id, w.Emp_Id AS EmpId, w.DetailsType, w.DocNo, w.IssueDate, w.ExpiryDate
  FROM tblEmpWorkPermitDetails w WHERE w.Emp_Id = EmpId ORDER BY w.Id;
END //

-- ---------------------------------------------------------------- Employees.Compliance
-- read by GaldaLia.CreateJsonDataHelper.GetComplianceByEmpIdDt
CREATE PROCEDURE spGetEmpRightToWorkInfo(IN EmpId BIGINT)
BEGIN
  SELECT c.Id, IFNULL(c.DOC, TIMESTAMP('1900-01-01')) AS DOC, c.CheckType,
         c.LAS1, c.LAS2, c.LAS3, c.LAS4, c.LAS5, c.LAS6, c.LAS7, c.LAS8, c.LAS9, c.LAS10,
         c.LBG1S1, c.LBG1S2, c.LBG1S3, c.LBG1S4, c.LBG2S1, c.LBG2S2, c.LBG2S3,
         c.S2CS1, c.S2CS2, c.S2CS3, c.S2CS4, c.S2CS5, c.S2CS6, c.S3CS1, c.S3CS2,
         c.ExcuseListAStatus, c.ExcuseListBG1Status, c.ExcuseListBG2Status,
         IFNULL(c.FollowUPDate, TIMESTAMP('1900-01-01')) AS FollowUPDate, c.List
  FROM tblEmpCompliance c WHERE c.Emp_Id = EmpId
  ORDER BY c.Id DESC LIMIT 1;
END //

-- ---------------------------------------------------------------- Employees.EmpHoliday
-- leave types whose hours count towards holiday hours (tblLeave is in db/leave.sql)
CREATE PROCEDURE spGetEmpHolidayLeaveInclude()
BEGIN
  SELECT LeaveId FROM tblLeave WHERE LeaveInclude = 1 AND Status = 1 ORDER BY LeaveId;
END //

-- ---------------------------------------------------------------- EmpAuxBranch.MultiBranch
CREATE PROCEDURE spGetEmployeeMultiBranch(IN EmpId INT)
BEGIN
  SELECT b.Id AS BranchId, b.Branch_Code AS BranchCode, b.Branch_Name AS BranchName, e.DOJ AS FromDate, NULL AS ToDate, 1 AS MainBranch
  FROM tblEmployee e JOIN tblBranch b ON b.Id = e.Branch_Id
  WHERE e.Id = EmpId
  UNION ALL
  SELECT b.Id, b.Branch_Code, b.Branch_Name, m.FromDate, m.ToDate, 0
  FROM tblEmpMultiBranch m JOIN tblBranch b ON b.Id = m.Branch_Id
  WHERE m.Emp_Id = EmpId AND m.Status = 1;
END //

-- ---------------------------------------------------------------- Organization.Branch
CREATE PROCEDURE spGetBranchInfo(IN BranchId INT)
BEGIN
  SELECT b.Id AS BranchId, b.Branch_Code AS BranchCode, b.Branch_Name AS BranchName, IFNULL(b.Company_Id, 0) AS CompanyId,
         IFNULL(b.Region_Id, 0) AS RegionId, r.Region, b.Latitude, b.Logitude, b.TimeZone,
         IFNULL(b.Manager_Id, 0) AS ManagerId, TRIM(CONCAT(IFNULL(m.FirstName, ''), ' ', IFNULL(m.LastName, ''))) AS ManagerName, b.Status
  FROM tblBranch b
  LEFT JOIN tblBranchRegion r ON r.Id = b.Region_Id
  LEFT JOIN tblEmployee m ON m.Id = b.Manager_Id
  WHERE b.Id = BranchId;
END //

CREATE PROCEDURE spGetGridBranches(IN Status INT, IN BranchId INT, IN vLimit INT, IN Mode NVARCHAR(20), IN Search NVARCHAR(200),
  IN OrderCol NVARCHAR(50), IN UserId INT)
BEGIN
  SELECT p.* FROM (
    SELECT b.Id AS BranchId, b.Branch_Code AS BranchCode, b.Branch_Name AS BranchName,
           IFNULL(b.Region_Id, 0) AS RegionId, IFNULL(r.Region, '') AS Region,
           IFNULL(b.Latitude, '') AS Latitude, IFNULL(b.Logitude, '') AS Logitude,
           IFNULL(b.Manager_Id, 0) AS ManagerId, TRIM(CONCAT(IFNULL(m.FirstName, ''), ' ', IFNULL(m.LastName, ''))) AS ManagerName
    FROM tblBranch b
    LEFT JOIN tblBranchRegion r ON r.Id = b.Region_Id
    LEFT JOIN tblEmployee m ON m.Id = b.Manager_Id
    WHERE b.Status = Status
      AND (IFNULL(Search, '') = '' OR b.Branch_Name LIKE CONCAT('%', Search, '%') OR b.Branch_Code LIKE CONCAT('%', Search, '%'))
      AND ((Mode LIKE '%Next' AND b.Id > BranchId) OR (Mode LIKE '%Prev' AND b.Id < BranchId)
           OR (Mode NOT LIKE '%Next' AND Mode NOT LIKE '%Prev'))
    ORDER BY CASE WHEN Mode LIKE '%Prev' OR Mode LIKE '%Last' THEN -b.Id ELSE b.Id END
    LIMIT vLimit
  ) p
  ORDER BY CASE OrderCol WHEN 'BranchCode' THEN p.BranchCode WHEN 'BranchName' THEN p.BranchName ELSE '' END, p.BranchId;
END //

CREATE PROCEDURE spTotalBranchCount(IN Status INT, IN Search NVARCHAR(200), IN UserId INT)
BEGIN
  SELECT COUNT(*) AS BranchCount FROM tblBranch b
  WHERE b.Status = Status
    AND (IFNULL(Search, '') = '' OR b.Branch_Name LIKE CONCAT('%', Search, '%') OR b.Branch_Code LIKE CONCAT('%', Search, '%'));
END //

CREATE PROCEDURE spPopulateBranchLikewise(IN BranchValue NVARCHAR(200), IN UserId INT)
BEGIN
  SELECT b.Id, b.Branch_Code AS BranchCode, b.Branch_Name AS BranchName
  FROM tblBranch b
  WHERE b.Status = 1
    AND (b.Branch_Name LIKE CONCAT('%', IFNULL(BranchValue, ''), '%') OR b.Branch_Code LIKE CONCAT('%', IFNULL(BranchValue, ''), '%'))
  ORDER BY b.Branch_Name;
END //

-- ---------------------------------------------------------------- Organization.Company
CREATE PROCEDURE spPopulateCurrency()
BEGIN
  SELECT DISTINCT Currency FROM tblCompany WHERE Status = 1 AND Currency IS NOT NULL;
END //

CREATE PROCEDURE spPopulateRegion()
BEGIN
  SELECT Id, Region FROM tblBranchRegion WHERE Status = 1 ORDER BY Region;
END //

-- ---------------------------------------------------------------- Organization.Department
CREATE PROCEDURE spDeptGetEmployees(IN FuncId NVARCHAR(50), IN vLimit INT, IN Mode NVARCHAR(20), IN LastEmpId INT, IN UserId INT,
  IN BranchId INT, IN Search NVARCHAR(200))
BEGIN
  SELECT p.* FROM (
    SELECT e.Id AS EmpId, e.FirstName, e.LastName, e.Emp_Code AS EmpCode, IFNULL(e.Branch_Id, 0) AS BranchId, b.Branch_Name AS BranchName
    FROM tblEmployee e
    LEFT JOIN tblBranch b ON b.Id = e.Branch_Id
    WHERE e.Status <> 0
      AND (IFNULL(BranchId, 0) = 0 OR e.Branch_Id = BranchId)
      AND (IFNULL(Search, '') = '' OR CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) LIKE CONCAT('%', Search, '%')
           OR e.Emp_Code LIKE CONCAT('%', Search, '%'))
      AND ((Mode LIKE '%Next' AND e.Id > LastEmpId) OR (Mode LIKE '%Prev' AND e.Id < LastEmpId)
           OR (Mode NOT LIKE '%Next' AND Mode NOT LIKE '%Prev'))
    ORDER BY CASE WHEN Mode LIKE '%Prev' OR Mode LIKE '%Last' THEN -e.Id ELSE e.Id END
    LIMIT vLimit
  ) p ORDER BY p.EmpId;
END //

-- ---------------------------------------------------------------- Attendance.Att
CREATE PROCEDURE spAttGetEmpDailyHours(IN AttDate DATETIME, IN BranchId INT, IN LastEmpId INT, IN vLimit INT, IN Mode NVARCHAR(20),
  IN Search NVARCHAR(200), IN OrderCol NVARCHAR(50), IN Status INT, IN UserId INT)
BEGIN
  SELECT p.* FROM (
    SELECT e.Id AS EmpId, e.Emp_Code AS EmpCode, CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) AS EmpName,
           IFNULL(e.Branch_Id, 0) AS BranchId, b.Branch_Name AS BranchName,
           (SELECT MIN(a.InTime) FROM tblAttendanceRegister a WHERE a.Emp_Id = e.Id AND DATE(a.Attendance_Date) = DATE(AttDate)) AS InTime,
           (SELECT MAX(a.OutTime) FROM tblAttendanceRegister a WHERE a.Emp_Id = e.Id AND DATE(a.Attendance_Date) = DATE(AttDate)) AS OutTime,
           IFNULL((SELECT SUM(TIMESTAMPDIFF(MINUTE, a.InTime, a.OutTime)) FROM tblAttendanceRegister a
                   WHERE a.Emp_Id = e.Id AND DATE(a.Attendance_Date) = DATE(AttDate) AND a.OutTime IS NOT NULL), 0) AS TotalMinutes,
           IFNULL((SELECT a.AttStatus FROM tblAttendanceRegister a WHERE a.Emp_Id = e.Id AND DATE(a.Attendance_Date) = DATE(AttDate)
                   ORDER BY a.AttRegId LIMIT 1), 'A') AS AttStatus
    FROM tblEmployee e
    LEFT JOIN tblBranch b ON b.Id = e.Branch_Id
    WHERE (IFNULL(BranchId, 0) = 0 OR e.Branch_Id = BranchId)
      AND ((Status = 0 AND e.Status = 0) OR (Status <> 0 AND e.Status <> 0))
      AND (IFNULL(Search, '') = '' OR CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) LIKE CONCAT('%', Search, '%')
           OR e.Emp_Code LIKE CONCAT('%', Search, '%'))
      AND ((Mode LIKE '%Next' AND e.Id > LastEmpId) OR (Mode LIKE '%Prev' AND e.Id < LastEmpId)
           OR (Mode NOT LIKE '%Next' AND Mode NOT LIKE '%Prev'))
    ORDER BY CASE WHEN Mode LIKE '%Prev' OR Mode LIKE '%Last' THEN -e.Id ELSE e.Id END
    LIMIT vLimit
  ) p
  ORDER BY CASE OrderCol WHEN 'EmpCode' THEN p.EmpCode WHEN 'EmpName' THEN p.EmpName ELSE '' END, p.EmpId;
END //

CREATE PROCEDURE spAttGetMyAttendance(IN EmpId INT, IN FromDate DATETIME, IN ToDate DATETIME)
BEGIN
  SELECT a.AttRegId, a.Attendance_Date AS AttDate, a.InTime, a.OutTime,
         IFNULL(TIMESTAMPDIFF(MINUTE, a.InTime, a.OutTime), 0) AS TotalMinutes, a.AttStatus, a.ApproveStatus,
         IFNULL(a.Branch_Id, 0) AS BranchId, b.Branch_Name AS BranchName, IFNULL(a.Shift_Id, 0) AS ShiftId,
         IFNULL(a.JobRole_Id, 0) AS JobRoleId, j.JobRoleName
  FROM tblAttendanceRegister a
  LEFT JOIN tblBranch b ON b.Id = a.Branch_Id
  LEFT JOIN tblJobRole j ON j.Id = a.JobRole_Id
  WHERE a.Emp_Id = EmpId AND DATE(a.Attendance_Date) BETWEEN DATE(FromDate) AND DATE(ToDate)
  ORDER BY a.Attendance_Date, a.InTime;
END //

CREATE PROCEDURE spAttSaveAttendanceWithShiftJB(IN EmpId INT, IN BranchId INT, IN AttDate DATETIME, IN ShiftId INT, IN JobRoleId INT,
  IN InTime DATETIME, IN OutTime DATETIME, IN UserId INT)
BEGIN
  DECLARE vBranchId INT;
  SET vBranchId = IFNULL(NULLIF(BranchId, 0), (SELECT tblEmployee.Branch_Id FROM tblEmployee WHERE tblEmployee.Id = EmpId));
  IF NOT EXISTS (SELECT 1 FROM tblEmployee WHERE tblEmployee.Id = EmpId) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Employee not found';
  END IF;
  INSERT INTO tblAttendanceRegister (Emp_Id, Branch_Id, Attendance_Date, AttStatus, Shift_Id, JobRole_Id, InTime, OutTime, CreatedBy, CreatedOn)
  VALUES (EmpId, vBranchId, DATE(AttDate), 'P', NULLIF(ShiftId, 0), NULLIF(JobRoleId, 0), InTime, OutTime, UserId, NOW());
  SELECT LAST_INSERT_ID() AS AttRegId;
END //

CREATE PROCEDURE spAttApproveLiveAttendance(IN EmpId INT, IN ActionBy INT, IN AttRegId INT, IN UserId INT, IN ManualFlag INT, IN Status INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM tblAttendanceRegister WHERE tblAttendanceRegister.AttRegId = AttRegId AND tblAttendanceRegister.Emp_Id = EmpId) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Attendance record not found';
  END IF;
  UPDATE tblAttendanceRegister
  SET ApproveStatus = Status, ApprovedBy = ActionBy, ApprovedOn = NOW()
  WHERE tblAttendanceRegister.AttRegId = AttRegId AND tblAttendanceRegister.Emp_Id = EmpId;
  SELECT 1 AS Result;
END //
DELIMITER ;
