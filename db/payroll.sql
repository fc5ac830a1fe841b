-- Payroll: tax years, pay periods, pay elements, employee payments and deductions, NI rates,
-- payslips, employee payroll details and daily / weekly hours.
ALTER TABLE tblUser ADD COLUMN IF NOT EXISTS PensionAccess INT NOT NULL DEFAULT 0;

CREATE TABLE tblPayrollSetting (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Currency NVARCHAR(10) NULL,
  PayHourAmtFlag INT NOT NULL DEFAULT 0,
  LeaveDayHrFlag INT NOT NULL DEFAULT 0
);

CREATE TABLE tblPayFrequency (
  PayFreqId INT PRIMARY KEY,
  FreqName NVARCHAR(50) NOT NULL
);
INSERT INTO tblPayFrequency (PayFreqId, FreqName) VALUES (1, 'Weekly'), (2, 'Two-Weekly'), (3, 'Four-Weekly'), (4, 'Monthly');

CREATE TABLE tblTaxYear (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  TaxYear INT NOT NULL,
  TaxYearName NVARCHAR(20) NULL,
  FromDate DATETIME NOT NULL,
  ToDate DATETIME NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

-- Status: 0 open, 1 submitted
CREATE TABLE tblPayPeriod (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  TaxYear INT NOT NULL,
  PayFreqId INT NOT NULL DEFAULT 1,
  WMNo INT NOT NULL,
  FromDate DATETIME NOT NULL,
  ToDate DATETIME NOT NULL,
  PayDate DATETIME NULL,
  Status INT NOT NULL DEFAULT 0
);

CREATE TABLE tblPayElement (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Element NVARCHAR(100) NOT NULL,
  Element_Type CHAR(1) NOT NULL DEFAULT 'P',
  Expense_Type NVARCHAR(50) NULL,
  NI_Type NVARCHAR(50) NULL,
  IsBasic INT NOT NULL DEFAULT 0,
  IsAddPay INT NOT NULL DEFAULT 0,
  IsHoliday INT NOT NULL DEFAULT 0,
  IsAttach INT NOT NULL DEFAULT 0,
  GroupId INT NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE tblPayElementGroup (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  GroupId INT NOT NULL,
  Name NVARCHAR(100) NOT NULL,
  Value NVARCHAR(200) NULL
);

CREATE TABLE tblEmpPayrollDetail (
  EmpId INT PRIMARY KEY,
  NINumber NVARCHAR(20) NULL,
  TaxCode NVARCHAR(20) NULL,
  CategoryLetter NVARCHAR(2) NULL,
  PayFreq INT NOT NULL DEFAULT 1,
  PayPatternId INT NOT NULL DEFAULT 1,
  PayRate DECIMAL(18,2) NOT NULL DEFAULT 0,
  ContractHours DECIMAL(18,2) NOT NULL DEFAULT 0,
  HrlyRate DECIMAL(18,2) NOT NULL DEFAULT 0,
  AccountNo NVARCHAR(20) NULL,
  AccountName NVARCHAR(100) NULL,
  SortCode NVARCHAR(20) NULL,
  DOL DATETIME NULL
);

CREATE TABLE tblEmpPayrollHold (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  EmpId INT NOT NULL,
  FromDate DATETIME NOT NULL,
  ToDate DATETIME NOT NULL
);

CREATE TABLE tblEmpDeActiveChangeLog (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  EmpId INT NOT NULL,
  Old_Emp_Code NVARCHAR(50) NULL,
  New_Emp_Code NVARCHAR(50) NULL,
  ChangedOn DATETIME NULL
);

-- payments and deductions entered per employee and period
CREATE TABLE tblEmpPayDeduction (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Emp_Id INT NOT NULL,
  Period_Id INT NOT NULL,
  Element_Id INT NOT NULL,
  Hours DECIMAL(18,4) NOT NULL DEFAULT 0,
  Rate DECIMAL(18,4) NOT NULL DEFAULT 0,
  Amount DECIMAL(18,2) NOT NULL DEFAULT 0,
  InUse INT NOT NULL DEFAULT 1,
  WeekNo INT NOT NULL DEFAULT 0,
  MonthNo INT NOT NULL DEFAULT 0,
  MW INT NOT NULL DEFAULT 0,
  IsDisable INT NOT NULL DEFAULT 0,
  Process NVARCHAR(50) NULL,
  CreatedBy INT NULL,
  CreatedOn DATETIME NULL
);

-- statutory deductions of an employee for a period
CREATE TABLE tblEmpPayrollDeduction (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Emp_Id INT NOT NULL,
  Period_Id INT NOT NULL,
  Period_Tax DECIMAL(18,2) NOT NULL DEFAULT 0,
  Period_NI DECIMAL(18,2) NOT NULL DEFAULT 0,
  Period_Employer_NI DECIMAL(18,2) NOT NULL DEFAULT 0,
  Employee_Pension DECIMAL(18,2) NOT NULL DEFAULT 0,
  Employer_Pension DECIMAL(18,2) NOT NULL DEFAULT 0,
  Student_Loan_Ded DECIMAL(18,2) NOT NULL DEFAULT 0,
  PGL DECIMAL(18,2) NOT NULL DEFAULT 0
);

-- attachment of earnings orders, their bands and the amounts deducted per period
CREATE TABLE tblEmpAttachment (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Emp_Id INT NOT NULL,
  Element_Id INT NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE tblAttachmentRange (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  AttachmentId INT NOT NULL,
  From_Range DECIMAL(18,2) NOT NULL DEFAULT 0,
  To_Range DECIMAL(18,2) NOT NULL DEFAULT 0,
  Rate DECIMAL(18,2) NOT NULL DEFAULT 0
);

CREATE TABLE tblEmpAttachmentDeduction (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  AttachmentId INT NOT NULL,
  Period_Id INT NOT NULL,
  Deducted_Amt DECIMAL(18,2) NOT NULL DEFAULT 0
);

CREATE TABLE tblPayrollSubmission (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Period_Id INT NOT NULL,
  Emp_Id INT NOT NULL,
  IsAdjust INT NOT NULL DEFAULT 0,
  CreatedBy INT NULL,
  CreatedOn DATETIME NULL
);

-- salary element worked out for an employee and period (quick process)
CREATE TABLE tblEmpSalaryElement (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Emp_Id INT NOT NULL,
  Period_Id INT NOT NULL,
  PeriodNo INT NOT NULL DEFAULT 0,
  SalaryHrs DECIMAL(18,2) NOT NULL DEFAULT 0,
  SalaryRate DECIMAL(18,2) NOT NULL DEFAULT 0,
  SalaryAmt DECIMAL(18,2) NOT NULL DEFAULT 0,
  CreatedBy INT NULL
);

CREATE TABLE tblNIEarningLimit (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  LEL DECIMAL(18,2) NOT NULL,
  PT DECIMAL(18,2) NOT NULL,
  ST DECIMAL(18,2) NOT NULL,
  UEL DECIMAL(18,2) NOT NULL,
  UST DECIMAL(18,2) NOT NULL,
  AUST DECIMAL(18,2) NOT NULL,
  FromDate DATETIME NOT NULL,
  ToDate DATETIME NOT NULL,
  Status INT NOT NULL DEFAULT 1
);

CREATE TABLE tblNICategoryBand (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  CategoryLetter NVARCHAR(2) NOT NULL,
  Band NVARCHAR(50) NOT NULL,
  EmpPercent DECIMAL(9,2) NOT NULL,
  EmplyrPercent DECIMAL(9,2) NOT NULL,
  FromDate DATETIME NOT NULL,
  ToDate DATETIME NOT NULL
);

CREATE TABLE tblPayslip (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  Emp_Id INT NOT NULL,
  Period_Id INT NULL,
  PayslipDate DATETIME NOT NULL,
  TaxCode NVARCHAR(20) NULL,
  GrossPay DECIMAL(18,2) NOT NULL DEFAULT 0,
  TotalDeduction DECIMAL(18,2) NOT NULL DEFAULT 0,
  NetPay DECIMAL(18,2) NOT NULL DEFAULT 0,
  TaxPaid DECIMAL(18,2) NOT NULL DEFAULT 0
);

-- LineType: P payment, D deduction
CREATE TABLE tblPayslipLine (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  PayslipId INT NOT NULL,
  LineType CHAR(1) NOT NULL,
  Description NVARCHAR(200) NOT NULL,
  Hours DECIMAL(18,2) NULL,
  Rate DECIMAL(18,2) NULL,
  Amount DECIMAL(18,2) NOT NULL DEFAULT 0
);

CREATE TABLE tblEmpDailyHours (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  EmpId INT NOT NULL,
  BranchId INT NULL,
  WorkDate DATETIME NOT NULL,
  Hours DECIMAL(18,2) NOT NULL DEFAULT 0,
  Flag INT NOT NULL DEFAULT 1,
  CreatedBy INT NULL
);

-- weekly hours entered through manual attendance; Status 2 = deleted
CREATE TABLE tblEmpWeeklyHours (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  EmpId INT NOT NULL,
  JobRoleId INT NULL,
  BranchId INT NULL,
  FromDate DATETIME NOT NULL,
  ToDate DATETIME NOT NULL,
  BasicHr DECIMAL(18,4) NOT NULL DEFAULT 0,
  BasicRate DECIMAL(18,4) NOT NULL DEFAULT 0,
  Status INT NOT NULL DEFAULT 1,
  CreatedBy INT NULL
);

DELIMITER //
-- Payroll.Common
CREATE PROCEDURE spGetPaymentFrequency()
BEGIN
  SELECT PayFreqId, FreqName FROM tblPayFrequency ORDER BY PayFreqId;
END //

CREATE PROCEDURE spCheckPeriodIsValid(IN pPeriodId INT, IN pFromDate DATETIME, IN pToDate DATETIME)
BEGIN
  SELECT COUNT(*) FROM tblPayPeriod
  WHERE Id = pPeriodId AND DATE(FromDate) = DATE(pFromDate) AND DATE(ToDate) = DATE(pToDate);
END //

-- 1 when the period before pPeriodId (same tax year and frequency) is still open
CREATE PROCEDURE spCheckPreviousPeriod(IN pPeriodId INT, IN pUserId INT)
BEGIN
  SELECT COUNT(*) FROM tblPayPeriod p
  JOIN tblPayPeriod c ON c.Id = pPeriodId AND p.TaxYear = c.TaxYear AND p.PayFreqId = c.PayFreqId AND p.WMNo = c.WMNo - 1
  WHERE p.Status = 0;
END //

-- -100 when the employee was already submitted for the period and this is no adjustment
CREATE PROCEDURE spAddMasterSubmission(IN pPeriodId INT, IN pEmpId INT, IN pUserId INT, IN pIsAdjust INT)
BEGIN
  IF pIsAdjust = 0 AND EXISTS (SELECT 1 FROM tblPayrollSubmission WHERE Period_Id = pPeriodId AND Emp_Id = pEmpId) THEN
    SELECT -100;
  ELSE
    INSERT INTO tblPayrollSubmission (Period_Id, Emp_Id, IsAdjust, CreatedBy, CreatedOn) VALUES (pPeriodId, pEmpId, pIsAdjust, pUserId, NOW());
    SELECT LAST_INSERT_ID();
  END IF;
END //

-- brings the stored amounts of the employee's period in line with hours x rate
CREATE PROCEDURE spPayrollCorrection(IN pEmpId INT, IN pPeriodId INT, IN pFlag INT)
BEGIN
  UPDATE tblEmpPayDeduction SET Amount = ROUND(Hours * Rate, 2)
  WHERE Emp_Id = pEmpId AND Period_Id = pPeriodId AND Hours <> 0 AND Rate <> 0;
END //

CREATE PROCEDURE spGetPayrollCurrency()
BEGIN
  SELECT Currency FROM tblPayrollSetting;
END //

CREATE PROCEDURE spGetPayHourAmtFlag()
BEGIN
  SELECT IFNULL((SELECT PayHourAmtFlag FROM tblPayrollSetting ORDER BY Id LIMIT 1), 0);
END //

CREATE PROCEDURE spGetPaymentsElementsByEmpId(IN pEmpId INT, IN pPeriodId INT)
BEGIN
  SELECT Id, Element, Element_Type, Expense_Type, NI_Type, GroupId
  FROM tblPayElement WHERE Element_Type = 'P' AND Status = 1 ORDER BY Id;
END //

-- dates as text: CreateJsonDataHelper.GetWeekMonthNo hands them on as read into the payment answer
CREATE PROCEDURE spWeekMonthNo(IN pId INT)
BEGIN
  SELECT p.Id, DATE_FORMAT(p.FromDate, '%d/%m/%Y') AS FromDate, DATE_FORMAT(p.ToDate, '%d/%m/%Y') AS ToDate,
         CASE WHEN p.PayFreqId = 4 THEN 0 ELSE p.WMNo END AS WeekNo,
         CASE WHEN p.PayFreqId = 4 THEN p.WMNo ELSE 0 END AS MonthNo,
         p.TaxYear AS taxyear
  FROM tblPayPeriod p WHERE p.Id = pId;
END //

CREATE PROCEDURE spGetWeeklyPayDate(IN pId INT)
BEGIN
  SELECT IFNULL(PayDate, ToDate) AS PayDate, PayFreqId AS DurFlag, FromDate, ToDate, Id AS PeriodId
  FROM tblPayPeriod WHERE Id = pId;
END //

CREATE PROCEDURE spGetBasicTabs()
BEGIN
  SELECT Id, Element FROM tblPayElement WHERE IsBasic = 1 AND Status = 1 ORDER BY Id;
END //

CREATE PROCEDURE spGetDeductionElements()
BEGIN
  SELECT Id, Element, Element_Type, Expense_Type, NI_Type, IsAddPay, IsHoliday, IsAttach
  FROM tblPayElement WHERE Element_Type = 'D' AND Status = 1 ORDER BY Id;
END //

CREATE PROCEDURE spGetEleGroups(IN pElementId INT)
BEGIN
  SELECT g.Name, g.Value FROM tblPayElementGroup g
  JOIN tblPayElement e ON e.GroupId = g.GroupId
  WHERE e.Id = pElementId ORDER BY g.Id;
END //

CREATE PROCEDURE spGetEmpDeduction(IN pEmpId INT, IN pPeriodId INT, IN pMonthNo INT, IN pWeekNo INT, IN pFlag INT, IN TaxYear NVARCHAR(20))
BEGIN
  SELECT d.Id, d.Emp_Id, d.Period_Id, d.Element_Id, d.Amount, d.Hours, d.Rate, d.InUse, e.Element,
         e.Element_Type, e.Expense_Type, e.NI_Type, pd.PayRate AS Pay_Rate, pd.PayPatternId, e.GroupId, e.IsHoliday AS isholidayon
  FROM tblEmpPayDeduction d
  JOIN tblPayElement e ON e.Id = d.Element_Id AND e.Element_Type = 'D'
  LEFT JOIN tblEmpPayrollDetail pd ON pd.EmpId = d.Emp_Id
  WHERE d.Emp_Id = pEmpId AND d.Period_Id = pPeriodId AND d.InUse = 1
  ORDER BY d.Id;
END //

-- works out (and stores) the salary element of an employee for a period: contract hours x hourly rate,
-- or the period's share of the pay rate for salaried pay patterns
CREATE PROCEDURE spAddUpdateSalaryElement(IN EmpId INT, IN PayFreq INT, IN PayPattern INT, IN PayRate DECIMAL(18,2),
  IN CTHrs DECIMAL(18,2), IN HrlyRate DECIMAL(18,2), IN PeriodId INT, IN PeriodNo INT, IN CreatedBy INT)
BEGIN
  DECLARE vHrs DECIMAL(18,2) DEFAULT IFNULL(CTHrs, 0);
  DECLARE vRate DECIMAL(18,2) DEFAULT IFNULL(HrlyRate, 0);
  DECLARE vAmt DECIMAL(18,2);
  IF vRate = 0 THEN SET vRate = IFNULL(PayRate, 0); END IF;
  SET vAmt = ROUND(vHrs * vRate, 2);
  DELETE FROM tblEmpSalaryElement WHERE Emp_Id = EmpId AND Period_Id = PeriodId;
  INSERT INTO tblEmpSalaryElement (Emp_Id, Period_Id, PeriodNo, SalaryHrs, SalaryRate, SalaryAmt, CreatedBy)
  VALUES (EmpId, PeriodId, IFNULL(PeriodNo, 0), vHrs, vRate, vAmt, CreatedBy);
  SELECT vHrs AS SalaryHrs, vRate AS SalaryRate, vAmt AS SalaryAmt;
END //

CREATE PROCEDURE spGetOldEmpCodeFromEmpCodeChangeLog(IN vEmpId INT)
BEGIN
  SELECT Old_Emp_Code FROM tblEmpDeActiveChangeLog WHERE EmpId = vEmpId ORDER BY Id DESC LIMIT 1;
END //

-- Payroll.Payroll
CREATE PROCEDURE spGetStartEndDate(IN PeriodId INT)
BEGIN
  SELECT FromDate, ToDate, WMNo FROM tblPayPeriod WHERE tblPayPeriod.Id = PeriodId;
END //

CREATE PROCEDURE spGetOnHoldEmps(IN pFromDate DATETIME, IN pToDate DATETIME)
BEGIN
  SELECT DISTINCT EmpId FROM tblEmpPayrollHold
  WHERE DATE(FromDate) <= DATE(pToDate) AND DATE(ToDate) >= DATE(pFromDate);
END //

CREATE PROCEDURE spGetTaxYears()
BEGIN
  SELECT Id, TaxYear, IFNULL(TaxYearName, CONCAT(TaxYear, '-', TaxYear + 1)) AS TaxYearName, FromDate, ToDate
  FROM tblTaxYear WHERE Status = 1 ORDER BY TaxYear DESC;
END //

-- RecId 0 adds a row, otherwise the row is updated
CREATE PROCEDURE spSavePayDeduction(IN pEmpId INT, IN pPeriodId INT, IN pElementId INT, IN pHours DECIMAL(18,4),
  IN pRate DECIMAL(18,4), IN pAmount DECIMAL(18,2), IN pInUse INT, IN pRecId INT, IN pWeekNo INT, IN pMonthNo INT,
  IN pMW INT, IN pIsDisable INT, IN pHrAmt INT, IN pProcess NVARCHAR(50), IN pUserId INT)
BEGIN
  DECLARE vAmt DECIMAL(18,2) DEFAULT IFNULL(pAmount, 0);
  IF pHrAmt = 0 AND vAmt = 0 THEN SET vAmt = ROUND(IFNULL(pHours, 0) * IFNULL(pRate, 0), 2); END IF;
  IF IFNULL(pRecId, 0) = 0 THEN
    INSERT INTO tblEmpPayDeduction (Emp_Id, Period_Id, Element_Id, Hours, Rate, Amount, InUse, WeekNo, MonthNo, MW, IsDisable, Process, CreatedBy, CreatedOn)
    VALUES (pEmpId, pPeriodId, pElementId, IFNULL(pHours, 0), IFNULL(pRate, 0), vAmt, IFNULL(pInUse, 1), IFNULL(pWeekNo, 0), IFNULL(pMonthNo, 0), IFNULL(pMW, 0), IFNULL(pIsDisable, 0), pProcess, pUserId, NOW());
  ELSE
    UPDATE tblEmpPayDeduction SET Element_Id = pElementId, Hours = IFNULL(pHours, 0), Rate = IFNULL(pRate, 0), Amount = vAmt,
      InUse = IFNULL(pInUse, 1), WeekNo = IFNULL(pWeekNo, 0), MonthNo = IFNULL(pMonthNo, 0), MW = IFNULL(pMW, 0),
      IsDisable = IFNULL(pIsDisable, 0), Process = pProcess, CreatedBy = pUserId, CreatedOn = NOW()
    WHERE Id = pRecId AND Emp_Id = pEmpId;
  END IF;
END //

-- Payroll.PayrollDBHelper
CREATE PROCEDURE spGetPensionAccess(IN pUserId INT)
BEGIN
  SELECT IFNULL((SELECT PensionAccess FROM tblUser WHERE Emp_Id = pUserId LIMIT 1), 0);
END //

-- Payroll.QuickProcess: employees of a branch (-100 = all) with their pay details and the basic elements
-- entered for the period as "Id@Element@Hours@Rate@Amt@IsDisable,..."
CREATE PROCEDURE spGetQuickEmpPayrollHours(IN vLimit INT, IN vMode NVARCHAR(50), IN vSearchString NVARCHAR(100),
  IN vUserId INT, IN vBranchId INT, IN PeriodId INT, IN vPageNo INT)
BEGIN
  DECLARE vRows INT DEFAULT IF(IFNULL(vLimit, 0) <= 0, 100000, vLimit);
  DECLARE vSkip INT DEFAULT IF(IFNULL(vPageNo, 0) <= 1, 0, (vPageNo - 1) * vRows);
  SELECT e.Id, e.Emp_Code AS EmpCode, CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) AS EmpName,
         pd.PayFreq, pd.PayPatternId, pd.PayRate, pd.ContractHours, pd.HrlyRate, p.Id AS PeriodId, p.WMNo AS PeriodNo,
         IFNULL((SELECT GROUP_CONCAT(CONCAT(el.Id, '@', el.Element, '@', IFNULL(d.Hours, 0), '@', IFNULL(d.Rate, 0), '@', IFNULL(d.Amount, 0), '@', IFNULL(d.IsDisable, 0)) ORDER BY el.Id SEPARATOR ',')
                 FROM tblPayElement el
                 LEFT JOIN tblEmpPayDeduction d ON d.Element_Id = el.Id AND d.Emp_Id = e.Id AND d.Period_Id = p.Id AND d.InUse = 1
                 WHERE el.IsBasic = 1 AND el.Status = 1), '') AS BasicTabs
  FROM tblEmployee e
  JOIN tblEmpPayrollDetail pd ON pd.EmpId = e.Id
  JOIN tblPayPeriod p ON p.Id = PeriodId AND p.PayFreqId = pd.PayFreq
  WHERE e.Status = 1
    AND (vBranchId = -100 OR e.Branch_Id = vBranchId)
    AND (IFNULL(vSearchString, '') = '' OR e.Emp_Code LIKE CONCAT('%', vSearchString, '%')
         OR CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) LIKE CONCAT('%', vSearchString, '%'))
  ORDER BY e.Id
  LIMIT vSkip, vRows;
END //

-- CreateJsonDataHelper.GetEmpPayments: the overload Payroll.PaymentDeduction calls, and the one that also sends pMonthNo, pWeekNo, pFlag, TaxYear
CREATE PROCEDURE spGetEmpPayments(IN pEmpId INT, IN pPeriodId INT, IN pMonthNo INT, IN pWeekNo INT, IN pFlag INT, IN TaxYear NVARCHAR(20))
BEGIN
  SELECT d.Id, d.Emp_Id, d.Period_Id, d.Element_Id, d.Amount, d.Hours, d.Rate, d.InUse, e.Element,
         e.Element_Type, e.Expense_Type, e.NI_Type, pd.PayRate AS Pay_Rate, pd.PayPatternId, pd.PayFreq, e.GroupId AS groupid,
         IF(IFNULL(em.Pay_Pattern, 'Hourly') = 'Hourly', 0, 1) AS FixHour, e.IsHoliday AS Isholidayon
  FROM tblEmpPayDeduction d
  JOIN tblPayElement e ON e.Id = d.Element_Id AND e.Element_Type = 'P'
  LEFT JOIN tblEmpPayrollDetail pd ON pd.EmpId = d.Emp_Id
  LEFT JOIN tblEmployee em ON em.Id = d.Emp_Id
  WHERE d.Emp_Id = pEmpId AND d.Period_Id = pPeriodId AND d.InUse = 1
  ORDER BY d.Id;
END //

CREATE PROCEDURE spGetEmpPayrollDeduction(IN pEmpId INT, IN pPeriodId INT, IN pFlag INT, IN TaxYear NVARCHAR(20))
BEGIN
  SELECT Period_NI, Employee_Pension, Student_Loan_Ded, Period_Tax, PGL, Period_Employer_NI, Employer_Pension
  FROM tblEmpPayrollDeduction WHERE Emp_Id = pEmpId AND Period_Id = pPeriodId;
END //

-- Payroll.PayDedDBHelper
CREATE PROCEDURE spGetEmpPayDedCommonData(IN pEmpId INT, IN pPeriodId INT)
BEGIN
  SELECT IFNULL((SELECT PayHourAmtFlag FROM tblPayrollSetting ORDER BY Id LIMIT 1), 0) AS hrAmtFlag,
         IFNULL((SELECT LeaveDayHrFlag FROM tblPayrollSetting ORDER BY Id LIMIT 1), 0) AS DayHrFlag,
         IFNULL((SELECT HrlyRate FROM tblEmpPayrollDetail WHERE EmpId = pEmpId), 0) AS HrlyRate;
END //

CREATE PROCEDURE spGetEmpAttachmentMaster(IN pEmpId INT, IN PeriodId INT, IN Flag INT)
BEGIN
  SELECT a.Id AS id, a.Id AS AttId, e.Element, IFNULL(ad.Deducted_Amt, 0) AS Deducted_Amt
  FROM tblEmpAttachment a
  JOIN tblPayElement e ON e.Id = a.Element_Id
  LEFT JOIN tblEmpAttachmentDeduction ad ON ad.AttachmentId = a.Id AND ad.Period_Id = PeriodId
  WHERE a.Emp_Id = pEmpId AND a.Status = 1;
END //

CREATE PROCEDURE spGetEmpAttachments(IN pEmpId INT, IN pPeriodId INT)
BEGIN
  SELECT r.Id AS id, r.AttachmentId, r.From_Range, r.To_Range, r.Rate
  FROM tblAttachmentRange r
  JOIN tblEmpAttachment a ON a.Id = r.AttachmentId
  WHERE a.Emp_Id = pEmpId AND a.Status = 1
  ORDER BY r.AttachmentId, r.From_Range;
END //

-- Payroll.NationalInsurance
CREATE PROCEDURE spGetNIEarningLimits()
BEGIN
  SELECT LEL, PT, ST, UEL, UST, AUST, FromDate, ToDate, Status FROM tblNIEarningLimit WHERE Status = 1 ORDER BY FromDate DESC LIMIT 1;
END //

CREATE PROCEDURE spGetNICEarningBands()
BEGIN
  SELECT CategoryLetter, Band, EmpPercent, EmplyrPercent, FromDate, ToDate FROM tblNICategoryBand ORDER BY CategoryLetter, Id;
END //

-- Payroll.DailyEmpHours / EmployeePayroll
CREATE PROCEDURE spGetBranchWeekPayMinutes(IN pBranchId INT, IN pFromDate DATETIME, IN pToDate DATETIME)
BEGIN
  SELECT b.Id AS BranchId, b.Branch_Name AS BranchName, b.Branch_Code AS BranchCode,
         IFNULL((SELECT SUM(h.Hours) * 60 FROM tblEmpDailyHours h WHERE h.BranchId = b.Id
                 AND DATE(h.WorkDate) BETWEEN DATE(pFromDate) AND DATE(pToDate)), 0) AS WeeklyMinutes
  FROM tblBranch b WHERE b.Id = pBranchId;
END //

CREATE PROCEDURE spGetEmpDailyHours(IN pEmpId INT, IN pFromDate DATETIME, IN pToDate DATETIME)
BEGIN
  SELECT h.WorkDate, SUM(h.Hours) AS Hours, IFNULL(MAX(pd.HrlyRate), 0) AS HrlyRate
  FROM tblEmpDailyHours h
  LEFT JOIN tblEmpPayrollDetail pd ON pd.EmpId = h.EmpId
  WHERE h.EmpId = pEmpId AND DATE(h.WorkDate) BETWEEN DATE(pFromDate) AND DATE(pToDate)
  GROUP BY h.WorkDate ORDER BY h.WorkDate;
END //

-- daily hours of a day (CreateJsonDataHelper.AddDayHours)
CREATE PROCEDURE spAddDayHoursNew(IN EmpId INT, IN FromDate DATETIME, IN BranchId INT, IN Hours DECIMAL(18,2), IN UserId INT, IN Flag INT)
BEGIN
  DELETE FROM tblEmpDailyHours WHERE tblEmpDailyHours.EmpId = EmpId AND DATE(WorkDate) = DATE(FromDate);
  INSERT INTO tblEmpDailyHours (EmpId, BranchId, WorkDate, Hours, Flag, CreatedBy) VALUES (EmpId, BranchId, DATE(FromDate), IFNULL(Hours, 0), IFNULL(Flag, 1), UserId);
END //

-- weekly manual hours of an employee (CreateJsonDataHelper.AddUpdateWeeklyManualHours)
CREATE PROCEDURE spAddUpdateEmpManualHours(IN EmpId INT, IN BasicHr DECIMAL(18,4), IN BasicRate DECIMAL(18,4), IN Status INT,
  IN JobRoleId INT, IN BranchId INT, IN FromDate DATETIME, IN ToDate DATETIME, IN CreatedBy INT)
BEGIN
  DELETE FROM tblEmpWeeklyHours WHERE tblEmpWeeklyHours.EmpId = EmpId AND DATE(tblEmpWeeklyHours.FromDate) = DATE(FromDate);
  INSERT INTO tblEmpWeeklyHours (EmpId, JobRoleId, BranchId, FromDate, ToDate, BasicHr, BasicRate, Status, CreatedBy)
  VALUES (EmpId, JobRoleId, BranchId, DATE(FromDate), DATE(ToDate), IFNULL(BasicHr, 0), IFNULL(BasicRate, 0), IFNULL(Status, 1), CreatedBy);
END //

-- weekly hours from the daily hours of the week
CREATE PROCEDURE spAddWeeklyHoursFromDaily(IN pEmpId INT, IN pFromDate DATETIME, IN pToDate DATETIME, IN pUserId INT)
BEGIN
  DECLARE vHrs DECIMAL(18,4);
  DECLARE vBranch INT;
  SELECT IFNULL(SUM(Hours), 0), MAX(BranchId) INTO vHrs, vBranch FROM tblEmpDailyHours
  WHERE EmpId = pEmpId AND DATE(WorkDate) BETWEEN DATE(pFromDate) AND DATE(pToDate);
  DELETE FROM tblEmpWeeklyHours WHERE EmpId = pEmpId AND DATE(FromDate) = DATE(pFromDate);
  INSERT INTO tblEmpWeeklyHours (EmpId, BranchId, FromDate, ToDate, BasicHr, BasicRate, Status, CreatedBy)
  VALUES (pEmpId, vBranch, DATE(pFromDate), DATE(pToDate), vHrs,
          IFNULL((SELECT HrlyRate FROM tblEmpPayrollDetail WHERE tblEmpPayrollDetail.EmpId = pEmpId), 0), 1, pUserId);
END //

-- MyPaySlip and the payslip reports
CREATE PROCEDURE spGetEmpPayslips(IN pEmpId INT)
BEGIN
  SELECT Id, Emp_Id AS EmpId, Period_Id AS PeriodId, PayslipDate, GrossPay, TotalDeduction, NetPay
  FROM tblPayslip WHERE Emp_Id = pEmpId ORDER BY PayslipDate DESC;
END //

-- one row a payslip line, with the payslip and employee data repeated
CREATE PROCEDURE spGetPayslipDetails(IN pEmpId INT, IN pPayslipDate DATETIME)
BEGIN
  SELECT s.Id AS PayslipId, s.Emp_Id AS EmpId, e.Emp_Code AS EmpCode,
         CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) AS EmpName, s.PayslipDate, s.TaxCode,
         pd.NINumber, l.LineType, l.Description, l.Hours, l.Rate, l.Amount, s.GrossPay, s.TotalDeduction, s.NetPay
  FROM tblPayslip s
  JOIN tblEmployee e ON e.Id = s.Emp_Id
  LEFT JOIN tblEmpPayrollDetail pd ON pd.EmpId = s.Emp_Id
  LEFT JOIN tblPayslipLine l ON l.PayslipId = s.Id
  WHERE s.Emp_Id = pEmpId AND DATE(s.PayslipDate) = DATE(pPayslipDate)
  ORDER BY s.Id, l.LineType DESC, l.Id;
END //

-- pEmpIds: comma separated employee ids
CREATE PROCEDURE spGetPeriodPayslips(IN pEmpIds NVARCHAR(4000), IN pPeriodId INT)
BEGIN
  SELECT s.Id AS PayslipId, s.Emp_Id AS EmpId, e.Emp_Code AS EmpCode,
         CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) AS EmpName, s.PayslipDate, s.TaxCode,
         pd.NINumber, l.LineType, l.Description, l.Hours, l.Rate, l.Amount, s.GrossPay, s.TotalDeduction, s.NetPay
  FROM tblPayslip s
  JOIN tblEmployee e ON e.Id = s.Emp_Id
  LEFT JOIN tblEmpPayrollDetail pd ON pd.EmpId = s.Emp_Id
  LEFT JOIN tblPayslipLine l ON l.PayslipId = s.Id
  WHERE FIND_IN_SET(s.Emp_Id, REPLACE(pEmpIds, ' ', '')) > 0 AND s.Period_Id = pPeriodId
  ORDER BY s.Emp_Id, s.Id, l.LineType DESC, l.Id;
END //

-- P45 of the employees in pEmpXml (<Emp><id>1</id><id>2</id></Emp>): pay and tax in the tax year of their last payslip
CREATE PROCEDURE spGetP45Details(IN pEmpXml NVARCHAR(4000))
BEGIN
  SELECT e.Id AS EmpId, e.Emp_Code AS EmpCode, CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) AS EmpName,
         pd.NINumber, pd.TaxCode, pd.DOL AS LeavingDate, t.TaxYear,
         IFNULL(SUM(s.GrossPay), 0) AS TotalPay, IFNULL(SUM(s.TaxPaid), 0) AS TotalTax
  FROM tblEmployee e
  LEFT JOIN tblEmpPayrollDetail pd ON pd.EmpId = e.Id
  LEFT JOIN tblTaxYear t ON t.Id = (SELECT t2.Id FROM tblTaxYear t2 JOIN tblPayslip s2 ON s2.Emp_Id = e.Id
                                     AND s2.PayslipDate BETWEEN t2.FromDate AND t2.ToDate
                                     ORDER BY s2.PayslipDate DESC LIMIT 1)
  LEFT JOIN tblPayslip s ON s.Emp_Id = e.Id AND s.PayslipDate BETWEEN t.FromDate AND t.ToDate
  WHERE FIND_IN_SET(e.Id, REPLACE(TRIM(ExtractValue(pEmpXml, '//id')), ' ', ',')) > 0
  GROUP BY e.Id, e.Emp_Code, e.FirstName, e.LastName, pd.NINumber, pd.TaxCode, pd.DOL, t.TaxYear
  ORDER BY e.Id;
END //
DELIMITER ;
