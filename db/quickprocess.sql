-- Quick payroll process (pay calendar) and manual attendance (employees of a branch and week, weekly hours).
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
DELIMITER ;
