-- Quick payroll process (pay calendar, tax years, payments and the payroll hours of a branch) and manual attendance
-- (employees of a branch and week, weekly hours).
-- Tables are in payroll.sql (tblPayPeriod, tblEmpPayrollDetail, tblEmpWeeklyHours) and 00_core.sql.
DELIMITER //
-- periods of a pay frequency (DurFlag) in a tax year
CREATE PROCEDURE spGetWeekMonthFromPayCal(IN DurFlag INT, IN TaxYear INT)
BEGIN
  SELECT p.Id, p.FromDate AS fromdate, p.ToDate AS todate, p.WMNo, p.TaxYear, IFNULL(p.PayDate, p.ToDate) AS PayDate
  FROM tblPayPeriod p WHERE p.PayFreqId = DurFlag AND p.TaxYear = TaxYear
  ORDER BY p.WMNo;
END //

-- employees of a branch with their default job role and pay details; vStatus: the employee states listed
CREATE PROCEDURE spGetEmpDetailsForManualAttendance(IN vStatus VARCHAR(100), IN vBranchId INT, IN vLimit INT, IN Delimiter CHAR(1),
  IN vStartDate DATETIME, IN vEndDate DATETIME, IN vSorting INT, IN vPageNo INT, IN vUserId NVARCHAR(50))
BEGIN
  DECLARE vRows INT DEFAULT IF(IFNULL(vLimit, 0) <= 0, 100000, vLimit);
  DECLARE vSkip INT DEFAULT IF(IFNULL(vPageNo, 0) <= 1, 0, (vPageNo - 1) * vRows);
  SELECT e.Id, e.Emp_Code, e.FirstName, e.LastName, e.Branch_Id AS BranchId, b.Branch_Name,
         IFNULL(e.DOB, '1900-01-01') AS DOB, IFNULL(e.DOJ, '1900-01-01') AS DOJ, IFNULL(e.ImageName, '') AS ImageName,
         IFNULL(TIMESTAMPDIFF(YEAR, e.DOB, vStartDate), 0) AS Age, IFNULL(pd.CategoryLetter, '') AS CategoryLetter,
         IFNULL(pd.ContractHours, 0) AS ContractHours, IFNULL(j.JobRoleName, '') AS JobRoleName, IFNULL(ej.JobRole_Id, 0) AS JobRoleId,
         IFNULL(ej.PayRate, IFNULL(pd.PayRate, 0)) AS PayRate, IFNULL(pd.PayFreq, 1) AS PayFreq
  FROM tblEmployee e
  JOIN tblBranch b ON b.Id = e.Branch_Id
  LEFT JOIN tblEmpPayrollDetail pd ON pd.EmpId = e.Id
  LEFT JOIN tblEmpJobRole ej ON ej.Id = (SELECT x.Id FROM tblEmpJobRole x WHERE x.Emp_Id = e.Id ORDER BY x.IsDefault DESC, x.Id LIMIT 1)
  LEFT JOIN tblJobRole j ON j.Id = ej.JobRole_Id
  WHERE e.Branch_Id = vBranchId AND FIND_IN_SET(e.Status, REPLACE(vStatus, Delimiter, ',')) > 0
    AND IFNULL(e.DOJ, '1900-01-01') <= vEndDate
  ORDER BY IF(vSorting = 1, CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')), e.Emp_Code), e.Id
  LIMIT vSkip, vRows;
END //

-- the same for one employee of the branch (vEmpId)
CREATE PROCEDURE spSearchEmpDetailsForManualAttendance(IN vStatus VARCHAR(100), IN vBranchId INT, IN vLimit INT, IN Delimiter CHAR(1),
  IN vStartDate DATETIME, IN vEndDate DATETIME, IN vSorting INT, IN vPageNo INT, IN vUserId INT, IN vEmpId INT)
BEGIN
  SELECT e.Id, e.Emp_Code, e.FirstName, e.LastName, e.Branch_Id AS BranchId, b.Branch_Name,
         IFNULL(e.DOB, '1900-01-01') AS DOB, IFNULL(e.DOJ, '1900-01-01') AS DOJ, IFNULL(e.ImageName, '') AS ImageName,
         IFNULL(TIMESTAMPDIFF(YEAR, e.DOB, vStartDate), 0) AS Age, IFNULL(pd.CategoryLetter, '') AS CategoryLetter,
         IFNULL(pd.ContractHours, 0) AS ContractHours, IFNULL(j.JobRoleName, '') AS JobRoleName, IFNULL(ej.JobRole_Id, 0) AS JobRoleId,
         IFNULL(ej.PayRate, IFNULL(pd.PayRate, 0)) AS PayRate, IFNULL(pd.PayFreq, 1) AS PayFreq
  FROM tblEmployee e
  JOIN tblBranch b ON b.Id = e.Branch_Id
  LEFT JOIN tblEmpPayrollDetail pd ON pd.EmpId = e.Id
  LEFT JOIN tblEmpJobRole ej ON ej.Id = (SELECT x.Id FROM tblEmpJobRole x WHERE x.Emp_Id = e.Id ORDER BY x.IsDefault DESC, x.Id LIMIT 1)
  LEFT JOIN tblJobRole j ON j.Id = ej.JobRole_Id
  WHERE e.Id = vEmpId AND e.Branch_Id = vBranchId AND FIND_IN_SET(e.Status, REPLACE(vStatus, Delimiter, ',')) > 0;
END //

-- one employee with job role and pay details, for the week view of manual attendance
CREATE PROCEDURE spGetEmpDetailsForManAttHrs(IN EmpId INT, IN vStartDate DATETIME, IN vEndDate DATETIME, IN vUserId INT)
BEGIN
  SELECT e.Id, e.Emp_Code, e.FirstName, e.LastName, IFNULL(e.Branch_Id, 0) AS BranchId, b.Branch_Name,
         IFNULL(e.DOB, '1900-01-01') AS DOB, IFNULL(e.DOJ, '1900-01-01') AS DOJ, IFNULL(e.ImageName, '') AS ImageName,
         IFNULL(TIMESTAMPDIFF(YEAR, e.DOB, vStartDate), 0) AS Age, IFNULL(pd.CategoryLetter, '') AS CategoryLetter,
         IFNULL(pd.ContractHours, 0) AS ContractHours, IFNULL(j.JobRoleName, '') AS JobRoleName, IFNULL(ej.JobRole_Id, 0) AS JobRoleId,
         IFNULL(ej.PayRate, IFNULL(pd.PayRate, 0)) AS PayRate
  FROM tblEmployee e
  LEFT JOIN tblBranch b ON b.Id = e.Branch_Id
  LEFT JOIN tblEmpPayrollDetail pd ON pd.EmpId = e.Id
  LEFT JOIN tblEmpJobRole ej ON ej.Id = (SELECT x.Id FROM tblEmpJobRole x WHERE x.Emp_Id = e.Id ORDER BY x.IsDefault DESC, x.Id LIMIT 1)
  LEFT JOIN tblJobRole j ON j.Id = ej.JobRole_Id
  WHERE e.Id = EmpId;
END //

-- weekly hours entered for the week starting pFromDate (Status 2 = deleted)
CREATE PROCEDURE spGetEmpWeeklyManualHours(IN pEmpId INT, IN pFromDate DATETIME)
BEGIN
  SELECT BasicHr, BasicRate FROM tblEmpWeeklyHours
  WHERE EmpId = pEmpId AND DATE(FromDate) = DATE(pFromDate) AND Status <> 2
  ORDER BY Id DESC LIMIT 1;
END //
-- id of a tax year given as its year (2024) or its name (2024-2025); 0 when there is none
CREATE PROCEDURE spGetTaxYrId(IN taxyear NVARCHAR(20))
BEGIN
  SELECT IFNULL((SELECT t.Id FROM tblTaxYear t
                 WHERE CAST(t.TaxYear AS CHAR) = TRIM(taxyear) OR t.TaxYearName = TRIM(taxyear)
                    OR CONCAT(t.TaxYear, '-', t.TaxYear + 1) = TRIM(taxyear)
                 ORDER BY t.Status DESC, t.Id LIMIT 1), 0) AS Id;
END //

-- a payment or deduction of an employee for a period (CreateJsonDataHelper.AddUpdatePayDeduction):
-- RecId updates that row; RecId 0 updates the element's row of the period in use, or adds one.
-- Amt 0 is worked out as Hours x Rate; week and month number default to the period's.
CREATE PROCEDURE spAddUpdatePaymentDeduction(IN EmpId INT, IN PeriodId INT, IN ElementId INT, IN Hours DECIMAL(18,4),
  IN Rate DECIMAL(18,4), IN InUse INT, IN CreatedBy INT, IN CreatedOn DATETIME, IN UpdatedBy INT, IN UpdatedOn DATETIME,
  IN RecId INT, IN MonthNo INT, IN WeekNo INT, IN Amt DECIMAL(18,4), IN WM INT, IN TaxYear NVARCHAR(20))
BEGIN
  DECLARE vRecId INT DEFAULT IFNULL(RecId, 0);
  DECLARE vAmt DECIMAL(18,2) DEFAULT IFNULL(Amt, 0);
  DECLARE vFreq INT;
  DECLARE vWMNo INT;
  SELECT p.PayFreqId, p.WMNo INTO vFreq, vWMNo FROM tblPayPeriod p WHERE p.Id = PeriodId;
  IF vAmt = 0 THEN SET vAmt = ROUND(IFNULL(Hours, 0) * IFNULL(Rate, 0), 2); END IF;
  IF vRecId = 0 THEN
    SET vRecId = IFNULL((SELECT d.Id FROM tblEmpPayDeduction d WHERE d.Emp_Id = EmpId AND d.Period_Id = PeriodId
                         AND d.Element_Id = ElementId AND d.InUse = 1 ORDER BY d.Id LIMIT 1), 0);
  END IF;
  IF vRecId = 0 THEN
    INSERT INTO tblEmpPayDeduction (Emp_Id, Period_Id, Element_Id, Hours, Rate, Amount, InUse, WeekNo, MonthNo, MW, CreatedBy, CreatedOn)
    VALUES (EmpId, PeriodId, ElementId, IFNULL(Hours, 0), IFNULL(Rate, 0), vAmt, IFNULL(InUse, 1),
            IFNULL(WeekNo, IF(vFreq = 4, 0, IFNULL(vWMNo, 0))), IFNULL(MonthNo, IF(vFreq = 4, vWMNo, 0)), IFNULL(WM, 0),
            CreatedBy, IFNULL(CreatedOn, NOW()));
  ELSE
    UPDATE tblEmpPayDeduction d SET d.Element_Id = ElementId, d.Hours = IFNULL(Hours, 0), d.Rate = IFNULL(Rate, 0), d.Amount = vAmt,
      d.InUse = IFNULL(InUse, 1), d.WeekNo = IFNULL(WeekNo, d.WeekNo), d.MonthNo = IFNULL(MonthNo, d.MonthNo), d.MW = IFNULL(WM, d.MW),
      d.CreatedBy = IFNULL(UpdatedBy, CreatedBy), d.CreatedOn = IFNULL(UpdatedOn, NOW())
    WHERE d.Id = vRecId AND d.Emp_Id = EmpId;
  END IF;
END //

-- employees of a branch (-100 = all) in the listed states (pStatus "0,1,2") paid in the period's frequency and employed in it,
-- with their basic, overtime, holiday and premium hours and amounts of the period (the period's payments in use,
-- basic from the weekly hours entered when it has none), job role and pay terms; pSearch filters on code or name
CREATE PROCEDURE spGetEmpPayrollHoursPage(IN pStatus NVARCHAR(50), IN pBranchId INT, IN pLimit INT, IN pFromDate DATETIME,
  IN pToDate DATETIME, IN pPeriodId INT, IN pPageNo INT, IN pSearch NVARCHAR(50))
BEGIN
  DECLARE vRows INT DEFAULT IF(IFNULL(pLimit, 0) <= 0, 100000, pLimit);
  DECLARE vSkip INT DEFAULT IF(IFNULL(pPageNo, 0) <= 1, 0, (pPageNo - 1) * vRows);
  SELECT e.Id, e.Emp_Code, CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) AS EmployeeName,
         IFNULL(e.DOJ, '1900-01-01') AS ActivatedOn, IFNULL(j.JobRoleName, '') AS RoleName, IFNULL(ej.JobRole_Id, 0) AS JobRoleId,
         IF(pay.HasBasic = 1, pay.BasicHr, IFNULL(wk.BasicHr, 0)) AS Basic_Hr, IFNULL(pay.OTHr, 0) AS OT_Hr,
         IFNULL(pay.HolidayHr, 0) AS Holiday_Hr, IFNULL(pay.PremiumHr, 0) AS Premium_Hr,
         IF(pay.HasBasic = 1, pay.BasicAmt, IFNULL(wk.BasicAmt, 0)) AS Basic_Amt, IFNULL(pay.OTAmt, 0) AS OT_Amt,
         IFNULL(pay.HolidayAmt, 0) AS Holiday_Amt, IFNULL(pay.PremiumAmt, 0) AS Premium_Amt,
         e.Pay_Pattern, pd.PayPatternId, p.Id AS PeriodId,
         IF(p.PayFreqId = 4, 0, p.WMNo) AS WeekNo, IF(p.PayFreqId = 4, p.WMNo, 0) AS MonthNo,
         pd.ContractHours AS Hours, IFNULL(ej.PayRate, pd.PayRate) AS Pay_Rate, IF(e.Pay_Pattern = 'Hourly', 0, 1) AS FixHour,
         IFNULL(w.OTStatus, 0) AS OTStatus, IFNULL(w.OTPayRate, -1) AS OTPayRate, IFNULL(w.Holiday_PayRate, -1) AS Holiday_PayRate,
         IFNULL(FLOOR(DATEDIFF(p.FromDate, t.FromDate) / 7) + 1, p.WMNo) AS WeekNoDI
  FROM tblEmployee e
  JOIN tblEmpPayrollDetail pd ON pd.EmpId = e.Id
  JOIN tblPayPeriod p ON p.Id = pPeriodId AND p.PayFreqId = pd.PayFreq
  LEFT JOIN tblTaxYear t ON t.Id = (SELECT x.Id FROM tblTaxYear x WHERE x.TaxYear = p.TaxYear ORDER BY x.Id LIMIT 1)
  LEFT JOIN tblEmpWorkInfo w ON w.Emp_Id = e.Id
  LEFT JOIN tblEmpJobRole ej ON ej.Id = (SELECT x.Id FROM tblEmpJobRole x WHERE x.Emp_Id = e.Id ORDER BY x.IsDefault DESC, x.Id LIMIT 1)
  LEFT JOIN tblJobRole j ON j.Id = ej.JobRole_Id
  LEFT JOIN (SELECT d.Emp_Id, MAX(el.Element = 'Basic') AS HasBasic,
                    SUM(IF(el.Element = 'Basic', d.Hours, 0)) AS BasicHr, SUM(IF(el.Element = 'Basic', d.Amount, 0)) AS BasicAmt,
                    SUM(IF(el.Element = 'Over Time', d.Hours, 0)) AS OTHr, SUM(IF(el.Element = 'Over Time', d.Amount, 0)) AS OTAmt,
                    SUM(IF(el.Element = 'Holiday', d.Hours, 0)) AS HolidayHr, SUM(IF(el.Element = 'Holiday', d.Amount, 0)) AS HolidayAmt,
                    SUM(IF(el.Element = 'Premium hour', d.Hours, 0)) AS PremiumHr, SUM(IF(el.Element = 'Premium hour', d.Amount, 0)) AS PremiumAmt
             FROM tblEmpPayDeduction d JOIN tblPayElement el ON el.Id = d.Element_Id
             WHERE d.Period_Id = pPeriodId AND d.InUse = 1 GROUP BY d.Emp_Id) pay ON pay.Emp_Id = e.Id
  LEFT JOIN (SELECT h.EmpId, SUM(h.BasicHr) AS BasicHr, ROUND(SUM(h.BasicHr * h.BasicRate), 2) AS BasicAmt
             FROM tblEmpWeeklyHours h WHERE h.Status <> 2 AND DATE(h.FromDate) BETWEEN DATE(pFromDate) AND DATE(pToDate)
             GROUP BY h.EmpId) wk ON wk.EmpId = e.Id
  WHERE (pBranchId = -100 OR e.Branch_Id = pBranchId) AND FIND_IN_SET(e.Status, REPLACE(pStatus, ' ', '')) > 0
    AND IFNULL(e.DOJ, '1900-01-01') <= pToDate AND (pd.DOL IS NULL OR DATE(pd.DOL) >= DATE(pFromDate))
    AND (IFNULL(pSearch, '') = '' OR e.Emp_Code LIKE CONCAT('%', pSearch, '%')
         OR CONCAT(IFNULL(e.FirstName, ''), ' ', IFNULL(e.LastName, '')) LIKE CONCAT('%', pSearch, '%'))
  ORDER BY e.Id
  LIMIT vSkip, vRows;
END //

-- CreateJsonDataHelper.GetEmpPayrollHours, modes "First" and "SFirst"
CREATE PROCEDURE spGetFirstEmpPayrollHours(IN vStatus NVARCHAR(50), IN vBranchId INT, IN vLimit INT, IN FromDate DATETIME,
  IN PeriodId INT, IN vUserId INT, IN vMW INT, IN vPageNo INT, IN ToDate DATETIME, IN TaxYear INT)
BEGIN
  CALL spGetEmpPayrollHoursPage(vStatus, vBranchId, vLimit, FromDate, ToDate, PeriodId, vPageNo, '');
END //

CREATE PROCEDURE spGetSearchFirstEmployeePayrollHours(IN vStatus NVARCHAR(50), IN vBranchId INT, IN vLimit INT, IN FromDate DATETIME,
  IN PeriodId INT, IN vUserId INT, IN vMW INT, IN vPageNo INT, IN vSearchString NVARCHAR(50), IN ToDate DATETIME, IN TaxYear NVARCHAR(20))
BEGIN
  CALL spGetEmpPayrollHoursPage(vStatus, vBranchId, vLimit, FromDate, ToDate, PeriodId, vPageNo, vSearchString);
END //

-- hourly rate of an employee's payments (CreateJsonDataHelper.GetEmpPayRate): the job role's or payroll pay rate,
-- for fixed pay patterns spread over the contract hours of the pay frequency pFlag (1 weekly, 2 two-weekly, 3 four-weekly, 4 monthly)
CREATE PROCEDURE spGetEmpPayRate(IN pEmpId INT, IN pPeriodId INT, IN pFlag INT, IN TaxYear NVARCHAR(20))
BEGIN
  DECLARE vFixed INT;
  DECLARE vRate DECIMAL(18,4);
  DECLARE vHours DECIMAL(18,4);
  SELECT IF(e.Pay_Pattern = 'Hourly', 0, 1), IFNULL(ej.PayRate, pd.PayRate),
         pd.ContractHours * CASE pFlag WHEN 2 THEN 2 WHEN 3 THEN 4 WHEN 4 THEN 4.3 ELSE 1 END
    INTO vFixed, vRate, vHours
  FROM tblEmployee e
  JOIN tblEmpPayrollDetail pd ON pd.EmpId = e.Id
  LEFT JOIN tblEmpJobRole ej ON ej.Id = (SELECT x.Id FROM tblEmpJobRole x WHERE x.Emp_Id = e.Id ORDER BY x.IsDefault DESC, x.Id LIMIT 1)
  WHERE e.Id = pEmpId;
  SELECT IFNULL(ROUND(IF(vFixed = 1 AND vHours <> 0, vRate / vHours, vRate), 4), 0) AS PayRate;
END //

-- contract hours, pay rate and whether the pay is fixed (FixHour 1) of an employee (CreateJsonDataHelper.GetEmployeeRate)
CREATE PROCEDURE spGetRateForPayment(IN PeriodId INT, IN pPayPatternId INT, IN pEmp_Id INT, IN TaxYear NVARCHAR(20))
BEGIN
  SELECT e.Id, pd.ContractHours AS Hours, IFNULL(ej.PayRate, pd.PayRate) AS Pay_Rate, IF(e.Pay_Pattern = 'Hourly', 0, 1) AS FixHour
  FROM tblEmployee e
  JOIN tblEmpPayrollDetail pd ON pd.EmpId = e.Id
  LEFT JOIN tblEmpJobRole ej ON ej.Id = (SELECT x.Id FROM tblEmpJobRole x WHERE x.Emp_Id = e.Id ORDER BY x.IsDefault DESC, x.Id LIMIT 1)
  WHERE e.Id = pEmp_Id;
END //

-- one employee with branch, department and role (CreateJsonDataHelper.GetEmpDetails)
CREATE PROCEDURE spGetEmpDetails(IN EmpId INT)
BEGIN
  SELECT e.Id, e.Emp_Code, e.FirstName, e.LastName, e.Branch_Id, b.Branch_Code, b.Branch_Name,
         e.Dept_Id, d.Department, e.Designation_Id, j.JobRoleName AS RoleName, IFNULL(e.DOJ, '1900-01-01') AS DOJ, e.ImageName,
         e.Status AS EmpStatus, COALESCE(pd.DOL, e.DOL, '1900-01-01') AS DOL, COALESCE(pd.DOL, e.DOL, '1900-01-01') AS EOLDate, e.Email
  FROM tblEmployee e
  LEFT JOIN tblBranch b ON b.Id = e.Branch_Id
  LEFT JOIN tblDepartment d ON d.Id = e.Dept_Id
  LEFT JOIN tblJobRole j ON j.Id = e.Designation_Id
  LEFT JOIN tblEmpPayrollDetail pd ON pd.EmpId = e.Id
  WHERE e.Id = EmpId;
END //

-- payment elements in use (CreateJsonDataHelper.GetPaymentsElements)
CREATE PROCEDURE spGetPaymentsElements()
BEGIN
  SELECT Id, Element, Element_Type, Expense_Type, NI_Type, IsAddPay, IsHoliday, IsAttach
  FROM tblPayElement WHERE Element_Type = 'P' AND Status = 1 ORDER BY Id;
END //

-- removes a payment or deduction row of an employee (CreateJsonDataHelper.DeletePayDeduction)
CREATE PROCEDURE spDeletePayDeduction(IN EmpId INT, IN RecId INT, IN UserId INT)
BEGIN
  DELETE FROM tblEmpPayDeduction WHERE tblEmpPayDeduction.Id = RecId AND tblEmpPayDeduction.Emp_Id = EmpId;
END //
DELIMITER ;
