-- The employee records service (wcfEmployee): personal, work and device details, QR attendance,
-- the attendance and schedule views and the payroll details it reads.
ALTER TABLE tblEmployee ADD COLUMN IF NOT EXISTS DriverLicenseNo NVARCHAR(50) NULL;
ALTER TABLE tblEmployee ADD COLUMN IF NOT EXISTS BloodGroup NVARCHAR(10) NULL;

CREATE TABLE tblRelationship (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Relationship NVARCHAR(100) NOT NULL
);

CREATE TABLE tblEmpEmergencyContact (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Emp_Id INT NOT NULL,
  ContactName NVARCHAR(200) NULL,
  Relation_Id INT NULL,
  Mobile NVARCHAR(50) NULL,
  Telephone NVARCHAR(50) NULL,
  Address NVARCHAR(500) NULL,
  Postcode NVARCHAR(20) NULL
);

CREATE TABLE tblEmployeeSetting (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  CSPOn INT NOT NULL DEFAULT 0,
  HolidayOn INT NOT NULL DEFAULT 0,
  AutoDUIDOn INT NOT NULL DEFAULT 0,
  AuxBranchOn INT NOT NULL DEFAULT 0,
  MyDetails INT NOT NULL DEFAULT 0
);

-- HR line: manager, probation end, key holder
CREATE TABLE tblEmpHrInfo (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Emp_Id INT NOT NULL,
  Manager_Id INT NULL,
  ProbationEDate DATETIME NULL,
  KeyHolder INT NOT NULL DEFAULT 0
);

-- Pay terms, employment type, contract and bank of an employee (NI number and account in tblEmpPayrollDetail)
CREATE TABLE tblEmpWorkInfo (
  Emp_Id INT PRIMARY KEY,
  OTStatus INT NOT NULL DEFAULT 0,
  OTPayRate DECIMAL(18,2) NOT NULL DEFAULT -1,
  WeekEnd_PayRate DECIMAL(18,2) NOT NULL DEFAULT -1,
  Holiday_PayRate DECIMAL(18,2) NOT NULL DEFAULT -1,
  PayrollNo NVARCHAR(50) NULL,
  TypeId INT NOT NULL DEFAULT 0,
  TypeName NVARCHAR(100) NULL,
  ContractId INT NOT NULL DEFAULT 0,
  ContractName NVARCHAR(100) NULL,
  ContractFrom DATETIME NULL,
  BankName NVARCHAR(200) NULL,
  BankAddress NVARCHAR(500) NULL
);

-- Clocking devices: the employee's device user id (DUID), card and password
CREATE TABLE tblEmpBioDetails (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Emp_Id INT NOT NULL,
  DUID INT NOT NULL,
  RFIDCard NVARCHAR(50) NULL,
  DisplayName NVARCHAR(100) NULL,
  Password NVARCHAR(50) NULL,
  PasswordAppr INT NOT NULL DEFAULT 0
);

DELIMITER //
-- ---------------------------------------------------------------- personal, work, device details
CREATE PROCEDURE spEmpPersonalDetails(IN EmpId BIGINT)
BEGIN
  SELECT e.Id, e.FirstName, e.LastName, e.Gendar, e.Emp_Code, e.Per_Address, IFNULL(e.DOB, TIMESTAMP('1900-01-01')) AS DOB,
         e.Email, e.PostCode, e.Telephone, e.Mobile, e.Nationality, e.DriverLicenseNo, e.BloodGroup,
         c.ContactName, r.Relationship AS Relation, c.Mobile AS EmerMob, c.Telephone AS EmerTelephone, c.Address, c.Postcode,
         e.Status, e.Branch_Id, b.Branch_Name, e.ImageName
  FROM tblEmployee e
  LEFT JOIN tblBranch b ON b.Id = e.Branch_Id
  LEFT JOIN tblEmpEmergencyContact c ON c.Id = (SELECT MIN(c2.Id) FROM tblEmpEmergencyContact c2 WHERE c2.Emp_Id = e.Id)
  LEFT JOIN tblRelationship r ON r.Id = c.Relation_Id
  WHERE e.Id = EmpId;
END //

CREATE PROCEDURE spGetRelationship()
BEGIN
  SELECT Id, Relationship FROM tblRelationship ORDER BY Id;
END //

-- access of the user's role to a tab of the employee screens (a function of that name)
CREATE PROCEDURE spGetTabAccessDetails(IN TabName VARCHAR(100), IN UserId BIGINT)
BEGIN
  SELECT a.Access, a.cAdd AS cadd, a.Edit AS edit, a.cDelete AS cdelete, a.cView AS cview
  FROM tblUser u
  JOIN tblRoleAcl a ON a.Role_Id = u.Role_Id
  JOIN tblFunction f ON f.FunctionId = a.FunctionId
  WHERE u.Emp_Id = UserId AND f.FunctionName = TabName;
END //

CREATE PROCEDURE spGetEmployeeSetting()
BEGIN
  SELECT CSPOn, HolidayOn, AutoDUIDOn, AuxBranchOn, MyDetails FROM tblEmployeeSetting ORDER BY Id LIMIT 1;
END //

CREATE PROCEDURE spGetEmpWork(IN vEmpId BIGINT)
BEGIN
  SELECT e.Id AS EmpId, CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) AS EmpName, e.Emp_Code,
         IFNULL(e.Branch_Id, 0) AS Branch_Id, b.Branch_Name, b.Branch_Code, IFNULL(e.Dept_Id, 0) AS DeptId, d.Department,
         j.JobRoleName AS JobRole, IFNULL(e.DOJ, TIMESTAMP('1900-01-01')) AS DOJ, e.DOL,
         e.Pay_Pattern_Id AS PayId, e.Pay_Pattern,
         IFNULL((SELECT r.PayRate FROM tblEmpJobRole r WHERE r.Emp_Id = e.Id ORDER BY r.IsDefault DESC, r.Id LIMIT 1), 0) AS Pay_Rate,
         pd.NINumber AS NINO, IFNULL(w.OTStatus, 0) AS OTStatus, IFNULL(w.OTPayRate, -1) AS OTPayRate,
         IFNULL(w.WeekEnd_PayRate, -1) AS WeekEnd_PayRate, IFNULL(w.Holiday_PayRate, -1) AS Holiday_PayRate, w.PayrollNo,
         IFNULL(w.TypeId, 0) AS TypeId, w.TypeName AS Type, IFNULL(w.ContractId, 0) AS ContractId, w.ContractName AS Contract,
         COALESCE(w.ContractFrom, e.DOJ, TIMESTAMP('1900-01-01')) AS FromDate, w.BankName, w.BankAddress,
         pd.AccountName, pd.AccountNo, pd.SortCode
  FROM tblEmployee e
  LEFT JOIN tblBranch b ON b.Id = e.Branch_Id
  LEFT JOIN tblDepartment d ON d.Id = e.Dept_Id
  LEFT JOIN tblJobRole j ON j.Id = e.Designation_Id
  LEFT JOIN tblEmpPayrollDetail pd ON pd.EmpId = e.Id
  LEFT JOIN tblEmpWorkInfo w ON w.Emp_Id = e.Id
  WHERE e.Id = vEmpId;
END //

CREATE PROCEDURE spGetEmpHrInfo(IN EmpId BIGINT)
BEGIN
  SELECT h.Id, h.Emp_Id, IFNULL(h.Manager_Id, 0) AS Manager_Id,
         CONCAT(IFNULL(m.FirstName, ''), ' ', IFNULL(m.LastName, '')) AS ManagerName,
         IFNULL(h.ProbationEDate, TIMESTAMP('1900-01-01')) AS ProbationEDate, IFNULL(e.DOJ, TIMESTAMP('1900-01-01')) AS DOJ, h.KeyHolder
  FROM tblEmpHrInfo h
  JOIN tblEmployee e ON e.Id = h.Emp_Id
  LEFT JOIN tblEmployee m ON m.Id = h.Manager_Id
  WHERE h.Emp_Id = EmpId;
END //

CREATE PROCEDURE spGetEmpBioDetailsInfo(IN EmpId BIGINT)
BEGIN
  SELECT Id, Emp_Id, DUID, RFIDCard, IFNULL(Password, '0') AS Password, DisplayName, PasswordAppr
  FROM tblEmpBioDetails WHERE tblEmpBioDetails.Emp_Id = EmpId;
END //

-- employees of a branch (0: the user's branches) with a status in vStatus, by name or code
CREATE PROCEDURE spGetSearchEmpsManAtt(IN vStatus VARCHAR(100), IN vUserId INT, IN vBranchId BIGINT, IN vSearchString NVARCHAR(50))
BEGIN
  SELECT e.Id, e.Emp_Code, e.FirstName, e.LastName
  FROM tblEmployee e
  WHERE FIND_IN_SET(e.Status, vStatus) > 0
    AND (e.Branch_Id = vBranchId OR (IFNULL(vBranchId, 0) = 0
         AND (e.Branch_Id IN (SELECT ub.Branch_Id FROM tblUserBranch ub WHERE ub.Emp_Id = vUserId)
              OR e.Branch_Id = (SELECT u.Branch_Id FROM tblEmployee u WHERE u.Id = vUserId))))
    AND (IFNULL(vSearchString, '') = '' OR CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) LIKE CONCAT('%', vSearchString, '%')
         OR e.Emp_Code LIKE CONCAT('%', vSearchString, '%'))
  ORDER BY e.FirstName, e.LastName;
END //
DELIMITER ;

DELIMITER //
-- ---------------------------------------------------------------- own leave requests (CreateJsonDataHelper.PopulateTeamRequest)
-- Requests of the employees in vManagerId (<Emp><id>..</id></Emp>), newest first, a page of vLimit:
-- vDir First / Next (older than vLRId) / Prev (newer than vLRId) / Last; vReqStatus -1: every status but deleted.
CREATE PROCEDURE spGetMyReqPage(IN vSearchString NVARCHAR(50), IN vLRId BIGINT, IN vLimit BIGINT, IN vManagerId NVARCHAR(4000),
  IN vReqStatus BIGINT, IN vDir NVARCHAR(10))
BEGIN
  SELECT p.* FROM (
    SELECT r.LeaveReqId, r.EmpId AS RequestBy, e.Emp_Code, e.FirstName, e.LastName, r.LeaveId, l.Code AS LeaveCode, l.Name AS NAME,
           r.FromDate, r.ToDate AS Todate, r.Days, r.Remarks AS ActionRemarks, r.Status AS STATUS,
           COALESCE(r.ApprovedOn, r.RequestOn) AS ActionDate, e.ImageName, IFNULL(e.DOJ, TIMESTAMP('1900-01-01')) AS DOJ,
           r.AdminStatus, j.JobRoleName AS RoleName, b.Branch_Name, d.Department
    FROM tblLeaveRequest r
    JOIN tblEmployee e ON e.Id = r.EmpId
    LEFT JOIN tblLeave l ON l.LeaveId = r.LeaveId
    LEFT JOIN tblJobRole j ON j.Id = e.Designation_Id
    LEFT JOIN tblBranch b ON b.Id = e.Branch_Id
    LEFT JOIN tblDepartment d ON d.Id = e.Dept_Id
    WHERE FIND_IN_SET(r.EmpId, REPLACE(TRIM(ExtractValue(vManagerId, '//id')), ' ', ',')) > 0
      AND ((vReqStatus < 0 AND r.Status <> 8) OR r.Status = vReqStatus)
      AND (IFNULL(vSearchString, '') = '' OR CONCAT(IFNULL(l.Name, ''), ' ', IFNULL(l.Code, ''), ' ', IFNULL(r.Remarks, '')) LIKE CONCAT('%', vSearchString, '%'))
      AND (vDir NOT IN ('Next', 'Prev') OR (vDir = 'Next' AND r.LeaveReqId < vLRId) OR (vDir = 'Prev' AND r.LeaveReqId > vLRId))
    ORDER BY CASE WHEN vDir IN ('Prev', 'Last') THEN r.LeaveReqId ELSE -r.LeaveReqId END
    LIMIT vLimit
  ) p ORDER BY p.LeaveReqId DESC;
END //

CREATE PROCEDURE spGetMyReqGrid(IN vOrderCol NVARCHAR(50), IN vLimit BIGINT, IN vManagerId NVARCHAR(4000), IN vReqStatus BIGINT)
BEGIN
  CALL spGetMyReqPage('', 0, vLimit, vManagerId, vReqStatus, 'First');
END //

CREATE PROCEDURE spGetMyReqGridNext(IN vLRId BIGINT, IN vOrderCol NVARCHAR(50), IN vLimit BIGINT, IN vManagerId NVARCHAR(4000), IN vReqStatus BIGINT)
BEGIN
  CALL spGetMyReqPage('', vLRId, vLimit, vManagerId, vReqStatus, 'Next');
END //

CREATE PROCEDURE spGetPrevTeamRequest(IN vLRId BIGINT, IN vOrderCol NVARCHAR(50), IN vLimit BIGINT, IN vManagerId NVARCHAR(4000), IN vReqStatus BIGINT)
BEGIN
  CALL spGetMyReqPage('', vLRId, vLimit, vManagerId, vReqStatus, 'Prev');
END //

CREATE PROCEDURE spGetLastTeamRequest(IN vOrderCol NVARCHAR(50), IN vLimit BIGINT, IN vManagerId NVARCHAR(4000), IN vReqStatus BIGINT)
BEGIN
  CALL spGetMyReqPage('', 0, vLimit, vManagerId, vReqStatus, 'Last');
END //

CREATE PROCEDURE spSearchFirstTeamRequest(IN vSearchString NVARCHAR(50), IN vOrderCol NVARCHAR(50), IN vLimit BIGINT,
  IN vManagerId NVARCHAR(4000), IN vReqStatus BIGINT)
BEGIN
  CALL spGetMyReqPage(vSearchString, 0, vLimit, vManagerId, vReqStatus, 'First');
END //

CREATE PROCEDURE spSearchNextTeamRequest(IN vSearchString NVARCHAR(50), IN vLRId BIGINT, IN vOrderCol NVARCHAR(50), IN vLimit BIGINT,
  IN vManagerId NVARCHAR(4000), IN vReqStatus BIGINT)
BEGIN
  CALL spGetMyReqPage(vSearchString, vLRId, vLimit, vManagerId, vReqStatus, 'Next');
END //

CREATE PROCEDURE spSearchPrevTeamRequest(IN vSearchString NVARCHAR(50), IN vLRId BIGINT, IN vOrderCol NVARCHAR(50), IN vLimit BIGINT,
  IN vManagerId NVARCHAR(4000), IN vReqStatus BIGINT)
BEGIN
  CALL spGetMyReqPage(vSearchString, vLRId, vLimit, vManagerId, vReqStatus, 'Prev');
END //

CREATE PROCEDURE spSearchLastTeamRequest(IN vSearchString NVARCHAR(50), IN vOrderCol NVARCHAR(50), IN vLimit BIGINT,
  IN vManagerId NVARCHAR(4000), IN vReqStatus BIGINT)
BEGIN
  CALL spGetMyReqPage(vSearchString, 0, vLimit, vManagerId, vReqStatus, 'Last');
END //
DELIMITER ;

DELIMITER //
-- ---------------------------------------------------------------- holiday hours (CreateJsonDataHelper.FindLeaveDate, getActiveHoliEarnLeaves)
-- start of the leave year as "day,Month" and its year
CREATE PROCEDURE spFindLeaveDate()
BEGIN
  DECLARE vStart DATE;
  SET vStart = COALESCE((SELECT StartDate FROM tblLeaveRule ORDER BY Id LIMIT 1), MAKEDATE(YEAR(NOW()), 1));
  SELECT CONCAT(DAY(vStart), ',', MONTHNAME(vStart)) AS StartDate, YEAR(vStart) AS LeaveYear;
END //

-- approved holiday (hours) requests of an employee starting between the two dates (the caller passes the later one first)
CREATE PROCEDURE spgetEmployeeActiveEarnLeave(IN vEmpId BIGINT, IN vFromDate DATETIME, IN vToDate DATETIME)
BEGIN
  SELECT r.LeaveReqId AS id, r.FromDate, r.ToDate, r.Days AS Hours
  FROM tblLeaveRequest r
  WHERE r.EmpId = vEmpId AND r.LeaveId = 1 AND r.Status IN (1, 3)
    AND DATE(r.FromDate) BETWEEN LEAST(DATE(vFromDate), DATE(vToDate)) AND GREATEST(DATE(vFromDate), DATE(vToDate))
  ORDER BY r.FromDate;
END //
DELIMITER ;

-- PAYE details of the employer, one row a tax year (tblTaxYear.TaxYear)
CREATE TABLE tblPayrollCompDetails (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  TaxYear INT NOT NULL,
  CompanyName NVARCHAR(200) NULL,
  Address NVARCHAR(500) NULL,
  Ofc_NO NVARCHAR(20) NULL,
  PayeRef NVARCHAR(50) NULL,
  AORef NVARCHAR(50) NULL,
  Acc_Name NVARCHAR(100) NULL,
  Acc_No NVARCHAR(20) NULL,
  SortCode NVARCHAR(20) NULL
);

DELIMITER //
-- ---------------------------------------------------------------- payroll details and payslips
CREATE PROCEDURE spGetEmployeesWithPayrollDetails(IN EmpId BIGINT)
BEGIN
  SELECT e.Id, e.Emp_Code, CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) AS EmpName, pd.NINumber, e.Email,
         e.Mobile AS Telephone, e.Per_Address AS Address, pd.TaxCode, IFNULL(pd.PayFreq, 0) AS PayFreq,
         IFNULL(e.DOB, TIMESTAMP('1900-01-01')) AS DOB, IFNULL(e.DOJ, TIMESTAMP('1900-01-01')) AS DOJ, pd.AccountNo, pd.AccountName, pd.SortCode
  FROM tblEmployee e
  LEFT JOIN tblEmpPayrollDetail pd ON pd.EmpId = e.Id
  WHERE e.Id = EmpId;
END //

-- taxyear 0: the latest tax year
CREATE PROCEDURE spGetPayrollCompDetailsByTaxYear(IN taxyear INT)
BEGIN
  SELECT Id, Ofc_NO, Address, PayeRef, AORef, TaxYear, CompanyName, Acc_Name, Acc_No, SortCode
  FROM tblPayrollCompDetails
  WHERE IFNULL(taxyear, 0) = 0 OR tblPayrollCompDetails.TaxYear = taxyear
  ORDER BY tblPayrollCompDetails.TaxYear DESC LIMIT 1;
END //

CREATE PROCEDURE spUpdateEmpPersonalDetails_Payroll(IN EmpId BIGINT, IN telno NVARCHAR(50), IN DOB DATETIME, IN Email NVARCHAR(200), IN Addr NVARCHAR(500))
BEGIN
  UPDATE tblEmployee SET
    tblEmployee.Mobile = telno,
    tblEmployee.DOB = IF(DATE(DOB) = '1900-01-01', tblEmployee.DOB, DOB),
    tblEmployee.Email = Email,
    tblEmployee.Per_Address = Addr
  WHERE tblEmployee.Id = EmpId;
END //

CREATE PROCEDURE spUpdateEmpBankDetails_Payroll(IN EmpId BIGINT, IN AccNo NVARCHAR(20), IN Sortcode NVARCHAR(20), IN AccName NVARCHAR(100))
BEGIN
  INSERT INTO tblEmpPayrollDetail (EmpId, AccountNo, SortCode, AccountName) VALUES (EmpId, AccNo, Sortcode, AccName)
  ON DUPLICATE KEY UPDATE AccountNo = VALUES(AccountNo), SortCode = VALUES(SortCode), AccountName = VALUES(AccountName);
END //

CREATE PROCEDURE spGetEmpPayslipGrid(IN vEmpId BIGINT)
BEGIN
  SELECT s.Id, s.Emp_Id, CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) AS EmployeeName, s.PayslipDate, e.Emp_Code
  FROM tblPayslip s JOIN tblEmployee e ON e.Id = s.Emp_Id
  WHERE s.Emp_Id = vEmpId
  ORDER BY s.PayslipDate DESC;
END //

-- payslips of a tax year (tblTaxYear.TaxYear) with their pay period
CREATE PROCEDURE spGetEmpPayslipGridNew(IN vEmpId BIGINT, IN TaxYear BIGINT)
BEGIN
  SELECT s.Id, s.Emp_Id, CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) AS EmployeeName, s.PayslipDate, e.Emp_Code,
         IFNULL(s.Period_Id, 0) AS period_Id
  FROM tblPayslip s
  JOIN tblEmployee e ON e.Id = s.Emp_Id
  JOIN tblTaxYear t ON t.TaxYear = TaxYear AND s.PayslipDate BETWEEN t.FromDate AND t.ToDate
  WHERE s.Emp_Id = vEmpId
  ORDER BY s.PayslipDate DESC;
END //

-- P60 of the employees in pEmpXml (<Emp><id>1</id></Emp>): pay and tax in the last ended tax year they were paid in
CREATE PROCEDURE spGetP60Details(IN pEmpXml NVARCHAR(4000))
BEGIN
  SELECT e.Id AS EmpId, e.Emp_Code AS EmpCode, CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) AS EmpName,
         pd.NINumber, pd.TaxCode, t.TaxYear, IFNULL(SUM(s.GrossPay), 0) AS TotalPay, IFNULL(SUM(s.TaxPaid), 0) AS TotalTax
  FROM tblEmployee e
  LEFT JOIN tblEmpPayrollDetail pd ON pd.EmpId = e.Id
  JOIN tblTaxYear t ON t.Id = (SELECT t2.Id FROM tblTaxYear t2 JOIN tblPayslip s2 ON s2.Emp_Id = e.Id
                               AND s2.PayslipDate BETWEEN t2.FromDate AND t2.ToDate
                               WHERE t2.ToDate < NOW() ORDER BY t2.ToDate DESC LIMIT 1)
  LEFT JOIN tblPayslip s ON s.Emp_Id = e.Id AND s.PayslipDate BETWEEN t.FromDate AND t.ToDate
  WHERE FIND_IN_SET(e.Id, REPLACE(TRIM(ExtractValue(pEmpXml, '//id')), ' ', ',')) > 0
  GROUP BY e.Id, e.Emp_Code, e.FirstName, e.LastName, pd.NINumber, pd.TaxCode, t.TaxYear
  ORDER BY e.Id;
END //
DELIMITER ;

-- ---------------------------------------------------------------- QR and device attendance
ALTER TABLE tblBranch ADD COLUMN IF NOT EXISTS QrHashKey NVARCHAR(50) NULL;
-- attendance register rows built from raw punches by TimeManager.AttendanceProcess (rebuilt on every reprocess)
ALTER TABLE tblAttendanceRegister ADD COLUMN IF NOT EXISTS Processed INT NOT NULL DEFAULT 0;

-- scans of a branch QR code (or the mobile key) with where they were made
CREATE TABLE tblQRRawAttend (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  EmpId INT NOT NULL,
  BranchId INT NOT NULL,
  `TimeStamp` DATETIME NOT NULL,
  Logitude NVARCHAR(50) NULL,
  Latitude NVARCHAR(50) NULL,
  IOMode NVARCHAR(50) NULL,
  CreatedOn DATETIME NULL
);

-- punches of clocking devices (and QR scans) by device user id (FID = DUID)
CREATE TABLE Rawattendancelog (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Machine_num INT NULL,
  FID INT NOT NULL,
  Verification INT NULL,
  `TimeStamp` DATETIME NOT NULL,
  Branch_Id INT NOT NULL,
  IOMode NVARCHAR(10) NULL
);

-- last punch downloaded and processed of a branch
CREATE TABLE BranchTS (
  BranchId INT PRIMARY KEY,
  LastDownLoadTS DATETIME NOT NULL,
  LastProcessTS DATETIME NOT NULL
);

-- v24Hours 1: the branch works round the clock (punches pair across midnight)
CREATE TABLE Branch_Operation (
  BranchId INT PRIMARY KEY,
  v24Hours INT NOT NULL DEFAULT 0
);

DELIMITER //
CREATE PROCEDURE spGetEmpBranchByEmpId(IN EmpId BIGINT)
BEGIN
  SELECT b.Id AS Branch_Id, b.Branch_Code, b.Branch_Name
  FROM tblEmployee e JOIN tblBranch b ON b.Id = e.Branch_Id WHERE e.Id = EmpId;
END //

CREATE PROCEDURE spGetBranchIdByHashKey(IN QrHashKey NVARCHAR(50))
BEGIN
  SELECT b.Id AS Branch_Id, b.Branch_Code, b.Branch_Name FROM tblBranch b WHERE b.QrHashKey = QrHashKey AND b.Status = 1;
END //

CREATE PROCEDURE spGetEmpDUID(IN EmpId BIGINT)
BEGIN
  SELECT IFNULL((SELECT d.DUID FROM tblEmpBioDetails d WHERE d.Emp_Id = EmpId ORDER BY d.Id LIMIT 1), 0) AS DUID;
END //

-- a branch gets its download time stamp row with its first scan
CREATE PROCEDURE spStoreQRRawAttend(IN EmpId BIGINT, IN BranchId BIGINT, IN `TimeStamp` DATETIME, IN Logitude NVARCHAR(50),
  IN Latitude NVARCHAR(50), IN CreatedOn DATETIME, IN IOMode NVARCHAR(50))
BEGIN
  INSERT INTO tblQRRawAttend (EmpId, BranchId, `TimeStamp`, Logitude, Latitude, IOMode, CreatedOn)
  VALUES (EmpId, BranchId, `TimeStamp`, Logitude, Latitude, IOMode, CreatedOn);
  INSERT IGNORE INTO BranchTS (BranchId, LastDownLoadTS, LastProcessTS) VALUES (BranchId, '1900-01-01', '1900-01-01');
END //

CREATE PROCEDURE spGetLastDownloadTS(IN BranchId BIGINT)
BEGIN
  SELECT IFNULL((SELECT t.LastDownLoadTS FROM BranchTS t WHERE t.BranchId = BranchId), TIMESTAMP('1900-01-01')) AS LastDownLoadTS;
END //

-- employees with the device user id at the branch (their main branch)
CREATE PROCEDURE spGetEmpIdByFID(IN FID BIGINT, IN BranchId BIGINT)
BEGIN
  SELECT e.Id, e.Branch_Id
  FROM tblEmpBioDetails d JOIN tblEmployee e ON e.Id = d.Emp_Id
  WHERE d.DUID = FID AND e.Branch_Id = BranchId AND e.Status <> 0;
END //

-- the same for employees working at the branch as an auxiliary branch (the name CreateJsonDataHelper.GetAuxEmpIdByFID sends)
CREATE PROCEDURE spspGetEmpIdByFID(IN FID BIGINT, IN BranchId BIGINT)
BEGIN
  SELECT e.Id, m.Branch_Id
  FROM tblEmpBioDetails d
  JOIN tblEmployee e ON e.Id = d.Emp_Id
  JOIN tblEmpMultiBranch m ON m.Emp_Id = e.Id AND m.Branch_Id = BranchId AND m.Status = 1
  WHERE d.DUID = FID AND e.Status <> 0;
END //

CREATE PROCEDURE spAddRawAttendanceLog(IN vMachine_num BIGINT, IN vFID BIGINT, IN vVerification BIGINT, IN vTimeStamp DATETIME,
  IN BranchId BIGINT, IN IOMode NVARCHAR(10))
BEGIN
  INSERT INTO Rawattendancelog (Machine_num, FID, Verification, `TimeStamp`, Branch_Id, IOMode)
  VALUES (vMachine_num, vFID, vVerification, vTimeStamp, BranchId, IOMode);
END //

-- TimeManager.AttendanceProcess: an employee's punches at a branch in [FromDate, ToDate), past the out punch of a row
-- built for an earlier day (a pair across midnight), and the rows built from them
CREATE PROCEDURE spGetEmpRawPunches(IN EmpId BIGINT, IN BranchId INT, IN FromDate DATETIME, IN ToDate DATETIME)
BEGIN
  SELECT r.`TimeStamp`
  FROM Rawattendancelog r
  JOIN tblEmpBioDetails d ON d.DUID = r.FID AND d.Emp_Id = EmpId
  WHERE r.Branch_Id = BranchId AND r.`TimeStamp` >= FromDate AND r.`TimeStamp` < ToDate
    AND r.`TimeStamp` > IFNULL((SELECT MAX(a.OutTime) FROM tblAttendanceRegister a WHERE a.Emp_Id = EmpId AND a.Branch_Id = BranchId
                                AND a.Processed = 1 AND DATE(a.Attendance_Date) < DATE(FromDate)), TIMESTAMP('1900-01-01'))
  ORDER BY r.`TimeStamp`;
END //

CREATE PROCEDURE spDeleteProcessedAttendance(IN EmpId BIGINT, IN BranchId INT, IN FromDate DATETIME, IN ToDate DATETIME)
BEGIN
  DELETE FROM tblAttendanceRegister
  WHERE tblAttendanceRegister.Emp_Id = EmpId AND tblAttendanceRegister.Branch_Id = BranchId AND tblAttendanceRegister.Processed = 1
    AND DATE(tblAttendanceRegister.Attendance_Date) BETWEEN DATE(FromDate) AND DATE(ToDate);
END //

CREATE PROCEDURE spAddProcessedAttendance(IN EmpId BIGINT, IN BranchId INT, IN AttDate DATETIME, IN InTime DATETIME, IN OutTime DATETIME)
BEGIN
  INSERT INTO tblAttendanceRegister (Emp_Id, Branch_Id, Attendance_Date, AttStatus, InTime, OutTime, CreatedOn, Processed)
  VALUES (EmpId, BranchId, DATE(AttDate), 'P', InTime, OutTime, NOW(), 1);
END //

-- the day's attendance register rows of an employee, the latest last; AttStatus as its number (P 1, A 2, WO 3, H 4, L 5, POH 6)
CREATE PROCEDURE spGetAttRegByEmpId(IN EmpId BIGINT, IN CurDate NVARCHAR(20))
BEGIN
  SELECT a.AttRegId AS id, a.Emp_Id AS Employee_ID, a.Attendance_Date,
         CASE a.AttStatus WHEN 'P' THEN 1 WHEN 'A' THEN 2 WHEN 'WO' THEN 3 WHEN 'H' THEN 4 WHEN 'L' THEN 5 WHEN 'POH' THEN 6 ELSE 2 END AS AttStatus,
         IFNULL(a.Branch_Id, 0) AS Branch_Id
  FROM tblAttendanceRegister a
  WHERE a.Emp_Id = EmpId AND DATE(a.Attendance_Date) = DATE(CurDate)
  ORDER BY a.InTime, a.AttRegId;
END //

CREATE PROCEDURE spGetLastTRPair(IN EmpId BIGINT, IN AttRegId BIGINT, IN AttDate NVARCHAR(20))
BEGIN
  SELECT IFNULL(a.InTime, TIMESTAMP('1900-01-01')) AS InTime, IFNULL(a.OutTime, TIMESTAMP('1900-01-01')) AS OutTime,
         IFNULL(a.Branch_Id, 0) AS Branch_Id, b.Branch_Code, b.Branch_Name
  FROM tblAttendanceRegister a LEFT JOIN tblBranch b ON b.Id = a.Branch_Id
  WHERE a.AttRegId = AttRegId AND a.Emp_Id = EmpId;
END //
DELIMITER ;

-- ---------------------------------------------------------------- branch and weekly attendance hours
DELIMITER //
-- attendance register rows of the employees in EmpIDs (<Emp><id>..</id></Emp>) in a period, AttStatus as its number,
-- Late_Early_Status as fnLateEarlyStatus (db/attendance.sql) gives it
CREATE PROCEDURE spRptAttendanceRegDataEmpXML(IN FromDate DATETIME, IN ToDate DATETIME, IN EmpIDs NVARCHAR(8000))
BEGIN
  SELECT fnLateEarlyStatus(a.InTime, a.OutTime, s.StartTime, s.EndTime, a.ApproveStatus) AS Late_Early_Status,
         a.Emp_Id AS Employee_ID, a.AttRegId AS id, a.Attendance_Date,
         CASE a.AttStatus WHEN 'P' THEN 1 WHEN 'A' THEN 2 WHEN 'WO' THEN 3 WHEN 'H' THEN 4 WHEN 'L' THEN 5 WHEN 'POH' THEN 6 ELSE 2 END AS AttStatus,
         IFNULL(a.Branch_Id, 0) AS Branch_Id
  FROM tblAttendanceRegister a
  LEFT JOIN tblShift s ON s.ShiftId = a.Shift_Id
  WHERE FIND_IN_SET(a.Emp_Id, REPLACE(TRIM(ExtractValue(EmpIDs, '//id')), ' ', ',')) > 0
    AND DATE(a.Attendance_Date) BETWEEN DATE(FromDate) AND DATE(ToDate)
  ORDER BY a.Emp_Id, a.Attendance_Date, a.InTime;
END //

-- worked minutes of the register rows in vAttXml (<AttReg><id>..</id></AttReg>) worked without a shift
CREATE PROCEDURE spRptGetEmployeeHours(IN vAttXml NVARCHAR(8000))
BEGIN
  SELECT a.AttRegId AS AttReg_Id, IFNULL(a.Branch_Id, 0) AS Branch_Id,
         IFNULL(TIMESTAMPDIFF(MINUTE, a.InTime, a.OutTime), 0) AS TotalHours, 0 AS BreakHours
  FROM tblAttendanceRegister a
  WHERE FIND_IN_SET(a.AttRegId, REPLACE(TRIM(ExtractValue(vAttXml, '//id')), ' ', ',')) > 0 AND a.Shift_Id IS NULL;
END //

-- the same for rows worked on a shift: minutes worked, late/early minutes against the shift, and worked less the shift's break
CREATE PROCEDURE spRptGetShiftTotalHours(IN vAttRegXml NVARCHAR(8000))
BEGIN
  SELECT a.AttRegId AS AttReg_Id, IFNULL(a.Branch_Id, 0) AS Branch_Id,
         IFNULL(TIMESTAMPDIFF(MINUTE, a.InTime, a.OutTime), 0) AS ActualHours,
         GREATEST(IFNULL(TIMESTAMPDIFF(MINUTE, a.OutTime, TIMESTAMP(DATE(a.OutTime), TIME(s.EndTime))), 0), 0) AS Early_DeHours,
         GREATEST(IFNULL(TIMESTAMPDIFF(MINUTE, TIMESTAMP(DATE(a.InTime), TIME(s.StartTime)), a.InTime), 0), 0) AS Late_DeHours,
         GREATEST(IFNULL(TIMESTAMPDIFF(MINUTE, a.InTime, a.OutTime), 0) - s.BreakMinutes, 0) AS DeductedHour,
         s.BreakMinutes AS BreakHours, 0 AS IsDefault
  FROM tblAttendanceRegister a
  JOIN tblShift s ON s.ShiftId = a.Shift_Id
  WHERE FIND_IN_SET(a.AttRegId, REPLACE(TRIM(ExtractValue(vAttRegXml, '//id')), ' ', ',')) > 0;
END //

-- leaves whose hours count as worked hours
CREATE PROCEDURE spGetLeaveInclusion()
BEGIN
  SELECT LeaveId AS Leave_Id FROM tblLeave WHERE LeaveInclude = 1 AND Status = 1;
END //

CREATE PROCEDURE spGetHolidayShowFlag()
BEGIN
  SELECT IFNULL((SELECT HolidayShowFlag FROM tblSystemParameter ORDER BY ID LIMIT 1), 0) AS HolidayShowFlag;
END //

-- approved leave of an employee covering a day
CREATE PROCEDURE spGetEmpLeaveDetailsDate(IN EmpId BIGINT, IN SelDate DATETIME)
BEGIN
  SELECT r.EmpId AS EmpID, r.LeaveId, l.Code, l.Name, r.FromDate, r.ToDate, r.Days
  FROM tblLeaveRequest r LEFT JOIN tblLeave l ON l.LeaveId = r.LeaveId
  WHERE r.EmpId = EmpId AND r.Status IN (1, 3) AND DATE(SelDate) BETWEEN DATE(r.FromDate) AND DATE(r.ToDate);
END //
DELIMITER ;
