-- Expense claims (tblExpense, items in tblExpItemDetails), fuel claims (tblFuel, journeys in tblFuelItemDetails),
-- company credit and fuel cards (tblCreditCard), cars, approvers, approvers' decisions and BP numbers, with the
-- documents uploaded for them.
-- ReqType: 1 expense claim, 2 fuel claim, 3 expense claim charged to a company card.
-- Claim Status: 0 pending, 1 approved, 2 declined, 3 returned for correction; IsActive 0 = deleted while pending.
CREATE TABLE tblExpense (
  ExpId BIGINT AUTO_INCREMENT PRIMARY KEY,
  EmpId INT NOT NULL,
  ReqType INT NOT NULL DEFAULT 1,
  ModuleId INT NOT NULL DEFAULT 0,
  CreditCardId BIGINT NULL,
  Title NVARCHAR(200) NULL,
  ClaimDate DATETIME NULL,
  Amount DECIMAL(18,2) NOT NULL DEFAULT 0,
  Remark NVARCHAR(1000) NULL,
  Status INT NOT NULL DEFAULT 0,
  IsActive INT NOT NULL DEFAULT 1,
  CreatedBy INT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ActionBy INT NULL,
  ActionOn DATETIME NULL
);

CREATE TABLE tblExpItemDetails (
  ExpItemDetId BIGINT AUTO_INCREMENT PRIMARY KEY,
  ExpId BIGINT NULL,
  ItemName NVARCHAR(200) NULL,
  ItemDate DATETIME NULL,
  Amount DECIMAL(18,2) NULL,
  Description NVARCHAR(1000) NULL,
  FileName NVARCHAR(500) NULL,
  CreatedBy INT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE tblFuel (
  FuelId BIGINT AUTO_INCREMENT PRIMARY KEY,
  EmpId BIGINT NULL,
  CarId BIGINT NULL,
  ModuleId INT NOT NULL DEFAULT 0,
  CreditCardId BIGINT NULL,
  Title NVARCHAR(200) NULL,
  ClaimDate DATETIME NULL,
  Miles DECIMAL(18,2) NOT NULL DEFAULT 0,
  Amount DECIMAL(18,2) NULL,
  Remark NVARCHAR(1000) NULL,
  FileName NVARCHAR(500) NULL,
  Status INT NOT NULL DEFAULT 0,
  IsActive INT NOT NULL DEFAULT 1,
  CreatedBy INT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ActionBy INT NULL,
  ActionOn DATETIME NULL
);

CREATE TABLE tblFuelItemDetails (
  FuelItemId BIGINT AUTO_INCREMENT PRIMARY KEY,
  FuelId BIGINT NOT NULL,
  JourneyDate DATETIME NULL,
  FromPlace NVARCHAR(200) NULL,
  ToPlace NVARCHAR(200) NULL,
  Purpose NVARCHAR(500) NULL,
  Miles DECIMAL(18,2) NOT NULL DEFAULT 0,
  Rate DECIMAL(18,2) NOT NULL DEFAULT 0,
  Amount DECIMAL(18,2) NOT NULL DEFAULT 0,
  CreatedBy INT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- RatePerMile prices the journeys of fuel claims made with the car.
CREATE TABLE tblCar (
  CarId BIGINT AUTO_INCREMENT PRIMARY KEY,
  EmpId INT NOT NULL,
  ModuleId INT NOT NULL DEFAULT 0,
  RegNo NVARCHAR(20) NULL,
  Make NVARCHAR(100) NULL,
  Model NVARCHAR(100) NULL,
  FuelType NVARCHAR(50) NULL,
  EngineCC INT NULL,
  RatePerMile DECIMAL(18,2) NOT NULL DEFAULT 0.45,
  Remark NVARCHAR(1000) NULL,
  FileName NVARCHAR(500) NULL,
  IsActive INT NOT NULL DEFAULT 1,
  CreatedBy INT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- A company card of an employee: ReqType 3 for expenses, 2 for fuel; IsActive 1 = in use.
CREATE TABLE tblCreditCard (
  CreditCardId BIGINT AUTO_INCREMENT PRIMARY KEY,
  EmpId BIGINT NULL,
  CardNo NVARCHAR(50) NULL,
  CardName NVARCHAR(100) NULL,
  ExpiryDate DATETIME NULL,
  CardLimit DECIMAL(18,2) NULL,
  ReqType INT NOT NULL DEFAULT 3,
  Remark NVARCHAR(1000) NULL,
  FileName NVARCHAR(500) NULL,
  IsActive INT NOT NULL DEFAULT 1,
  CreatedBy INT NULL,
  CreatedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

-- Who approves an employee's claims of a ReqType (ApproverId = approver's employee id).
CREATE TABLE tblExpApprover (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  EmpId INT NOT NULL,
  ApproverId INT NOT NULL,
  ReqType INT NOT NULL
);

-- Approvers' decisions on claims (Status 1 approved, 2 declined, 3 returned for correction).
CREATE TABLE tblExpFuelCorrection (
  ExpFuelReqId BIGINT AUTO_INCREMENT PRIMARY KEY,
  ReqType INT NOT NULL,
  ReqId BIGINT NOT NULL,
  Status INT NOT NULL,
  Remark NVARCHAR(1000) NULL,
  ActionBy INT NULL,
  ActionOn DATETIME NOT NULL
);

-- The BP (business partner) number expenses are paid to, with the bank account given for it; Status 0 requested, 1 assigned.
CREATE TABLE tblEmpBPNumber (
  EmpId INT PRIMARY KEY,
  BPNumber NVARCHAR(50) NULL,
  BankName NVARCHAR(100) NULL,
  AccountName NVARCHAR(100) NULL,
  AccountNo NVARCHAR(20) NULL,
  SortCode NVARCHAR(20) NULL,
  Status INT NOT NULL DEFAULT 0,
  RequestedBy INT NULL,
  RequestedOn DATETIME NULL,
  UpdatedBy INT NULL,
  UpdatedOn DATETIME NULL
);

-- Expense and fuel claims as one list; DocComplete 1 when every item has its document (fuel: the claim's).
CREATE VIEW vwExpFuelClaim AS
  SELECT x.ReqType, x.ExpId AS ReqId, x.EmpId, e.Emp_Code AS EmpCode, CONCAT_WS(' ', e.FirstName, e.LastName) AS EmpName,
         x.ModuleId, x.CreditCardId, x.Title, x.ClaimDate, x.Amount, x.Status, x.Remark, x.CreatedOn, x.ActionBy, x.ActionOn,
         IF(EXISTS (SELECT 1 FROM tblExpItemDetails i WHERE i.ExpId = x.ExpId)
            AND NOT EXISTS (SELECT 1 FROM tblExpItemDetails i WHERE i.ExpId = x.ExpId AND i.FileName IS NULL), 1, 0) AS DocComplete
  FROM tblExpense x LEFT JOIN tblEmployee e ON e.Id = x.EmpId
  WHERE x.IsActive = 1
  UNION ALL
  SELECT 2, f.FuelId, f.EmpId, e.Emp_Code, CONCAT_WS(' ', e.FirstName, e.LastName),
         f.ModuleId, f.CreditCardId, f.Title, f.ClaimDate, IFNULL(f.Amount, 0), f.Status, f.Remark, f.CreatedOn, f.ActionBy, f.ActionOn,
         IF(f.FileName IS NULL, 0, 1)
  FROM tblFuel f LEFT JOIN tblEmployee e ON e.Id = f.EmpId
  WHERE f.IsActive = 1;

DELIMITER //
-- TarasExpense (wcfUploadExpDoc) and ObvoroExpense.ExpFualJson.StoreExpFuelDoc
CREATE PROCEDURE spUpdateExpItemDetFileName(IN ExpItemDetId BIGINT, IN FileName NVARCHAR(500))
BEGIN
  UPDATE tblExpItemDetails SET FileName = FileName WHERE tblExpItemDetails.ExpItemDetId = ExpItemDetId;
END //

CREATE PROCEDURE spUpdateFuelFileName(IN FuelId BIGINT, IN FileName NVARCHAR(500))
BEGIN
  UPDATE tblFuel SET FileName = FileName WHERE tblFuel.FuelId = FuelId;
END //

CREATE PROCEDURE spUpdateCreditCardFileName(IN CreditCardId BIGINT, IN FileName NVARCHAR(500))
BEGIN
  UPDATE tblCreditCard SET FileName = FileName WHERE tblCreditCard.CreditCardId = CreditCardId;
END //

-- The items of claim ExpId named in IdString (comma separated ids) get the document.
CREATE PROCEDURE spUpdateExpItemsFileName(IN ExpId BIGINT, IN IdString NVARCHAR(1000), IN FileName NVARCHAR(500))
BEGIN
  UPDATE tblExpItemDetails i SET i.FileName = FileName
  WHERE i.ExpId = ExpId AND FIND_IN_SET(i.ExpItemDetId, REPLACE(IdString, ' ', '')) > 0;
  SELECT ROW_COUNT() AS Items;
END //

-- ObvoroExpense: claims
CREATE PROCEDURE spAddExpense(IN EmpId INT, IN ReqType INT, IN ModuleId INT, IN CreditCardId BIGINT, IN Title NVARCHAR(200),
  IN ClaimDate DATETIME, IN Remark NVARCHAR(1000), IN UserId INT)
BEGIN
  INSERT INTO tblExpense (EmpId, ReqType, ModuleId, CreditCardId, Title, ClaimDate, Remark, CreatedBy)
  VALUES (EmpId, ReqType, IFNULL(ModuleId, 0), CreditCardId, Title, IFNULL(ClaimDate, CURDATE()), Remark, UserId);
  SELECT CAST(LAST_INSERT_ID() AS SIGNED) AS ExpId;
END //

-- Items can change while the claim is pending or returned for correction; the claim's Amount is their sum.
CREATE PROCEDURE spExpCheckEditable(IN ExpId BIGINT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM tblExpense x WHERE x.ExpId = ExpId AND x.IsActive = 1 AND x.Status IN (0, 3)) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Expense claim not found or no longer editable.';
  END IF;
END //

CREATE PROCEDURE spAddExpItemDetails(IN ExpId BIGINT, IN ItemName NVARCHAR(200), IN ItemDate DATETIME, IN Amount DECIMAL(18,2),
  IN Description NVARCHAR(1000), IN UserId INT)
BEGIN
  DECLARE vId BIGINT;
  CALL spExpCheckEditable(ExpId);
  INSERT INTO tblExpItemDetails (ExpId, ItemName, ItemDate, Amount, Description, CreatedBy)
  VALUES (ExpId, ItemName, ItemDate, IFNULL(Amount, 0), Description, UserId);
  SET vId = LAST_INSERT_ID();
  UPDATE tblExpense x SET x.Amount = (SELECT IFNULL(SUM(i.Amount), 0) FROM tblExpItemDetails i WHERE i.ExpId = ExpId) WHERE x.ExpId = ExpId;
  SELECT vId AS ExpItemDetId, x.ExpId, x.Amount FROM tblExpense x WHERE x.ExpId = ExpId;
END //

CREATE PROCEDURE spDeleteExpItemDetails(IN ExpId BIGINT, IN ExpItemDetId BIGINT)
BEGIN
  CALL spExpCheckEditable(ExpId);
  DELETE FROM tblExpItemDetails WHERE tblExpItemDetails.ExpId = ExpId AND tblExpItemDetails.ExpItemDetId = ExpItemDetId;
  IF ROW_COUNT() = 0 THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Expense item not found.';
  END IF;
  UPDATE tblExpense x SET x.Amount = (SELECT IFNULL(SUM(i.Amount), 0) FROM tblExpItemDetails i WHERE i.ExpId = ExpId) WHERE x.ExpId = ExpId;
  SELECT x.ExpId, x.Amount FROM tblExpense x WHERE x.ExpId = ExpId;
END //

CREATE PROCEDURE spAddFuel(IN EmpId INT, IN CarId BIGINT, IN ModuleId INT, IN CreditCardId BIGINT, IN Title NVARCHAR(200),
  IN ClaimDate DATETIME, IN Remark NVARCHAR(1000), IN FileName NVARCHAR(500), IN IsActive INT, IN UserId INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM tblCar c WHERE c.CarId = CarId AND c.EmpId = EmpId AND c.IsActive = 1) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Car not found for the employee.';
  END IF;
  INSERT INTO tblFuel (EmpId, CarId, ModuleId, CreditCardId, Title, ClaimDate, Amount, Remark, FileName, IsActive, CreatedBy)
  VALUES (EmpId, CarId, IFNULL(ModuleId, 0), CreditCardId, Title, IFNULL(ClaimDate, CURDATE()), 0, Remark, NULLIF(FileName, ''), IsActive, UserId);
  SELECT CAST(LAST_INSERT_ID() AS SIGNED) AS FuelId;
END //

-- A journey priced at the claim's car rate; the claim's Miles and Amount are the journeys' sums.
CREATE PROCEDURE spAddFuelItemsDetails(IN FuelId BIGINT, IN EmpId INT, IN JourneyDate DATETIME, IN FromPlace NVARCHAR(200),
  IN ToPlace NVARCHAR(200), IN Purpose NVARCHAR(500), IN Miles DECIMAL(18,2), IN UserId INT)
BEGIN
  DECLARE vRate DECIMAL(18,2);
  SELECT c.RatePerMile INTO vRate FROM tblFuel f JOIN tblCar c ON c.CarId = f.CarId
  WHERE f.FuelId = FuelId AND f.EmpId = EmpId AND f.IsActive = 1 AND f.Status IN (0, 3);
  IF vRate IS NULL THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Fuel claim not found or no longer editable.';
  END IF;
  INSERT INTO tblFuelItemDetails (FuelId, JourneyDate, FromPlace, ToPlace, Purpose, Miles, Rate, Amount, CreatedBy)
  VALUES (FuelId, JourneyDate, FromPlace, ToPlace, Purpose, IFNULL(Miles, 0), vRate, ROUND(IFNULL(Miles, 0) * vRate, 2), UserId);
  UPDATE tblFuel f SET f.Miles = (SELECT SUM(i.Miles) FROM tblFuelItemDetails i WHERE i.FuelId = FuelId),
    f.Amount = (SELECT SUM(i.Amount) FROM tblFuelItemDetails i WHERE i.FuelId = FuelId)
  WHERE f.FuelId = FuelId;
  SELECT f.FuelId, f.Miles, f.Amount FROM tblFuel f WHERE f.FuelId = FuelId;
END //

-- Deletes a claim of the employee's own that is still pending.
CREATE PROCEDURE spDeletePendingRequest(IN ReqType INT, IN ReqId BIGINT)
BEGIN
  IF ReqType = 2 THEN
    UPDATE tblFuel f SET f.IsActive = 0 WHERE f.FuelId = ReqId AND f.IsActive = 1 AND f.Status = 0;
  ELSE
    UPDATE tblExpense x SET x.IsActive = 0 WHERE x.ExpId = ReqId AND x.IsActive = 1 AND x.Status = 0;
  END IF;
  IF ROW_COUNT() = 0 THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No pending request found to delete.';
  END IF;
  SELECT ReqType, ReqId;
END //

CREATE PROCEDURE spGetEmpExpenseDetails(IN ExpId BIGINT, IN EmpId INT, IN Mode NVARCHAR(20))
BEGIN
  SELECT c.* FROM vwExpFuelClaim c
  WHERE c.ReqType <> 2 AND c.EmpId = EmpId AND (Mode = 'Last' OR c.ReqId = ExpId)
  ORDER BY c.ReqId DESC LIMIT 1;
END //

CREATE PROCEDURE spGetExpItemDetails(IN ExpId BIGINT, IN EmpId INT)
BEGIN
  SELECT i.ExpItemDetId, i.ExpId, i.ItemName, i.ItemDate, i.Amount, i.Description, IFNULL(i.FileName, '') AS FileName
  FROM tblExpItemDetails i JOIN tblExpense x ON x.ExpId = i.ExpId
  WHERE i.ExpId = ExpId AND x.EmpId = EmpId
  ORDER BY i.ExpItemDetId;
END //

CREATE PROCEDURE spGetEmpFuelDetails(IN FuelId BIGINT, IN EmpId INT)
BEGIN
  SELECT c.*, f.CarId, f.Miles, IFNULL(f.FileName, '') AS FileName, car.RegNo, car.Make, car.Model, car.RatePerMile
  FROM vwExpFuelClaim c JOIN tblFuel f ON f.FuelId = c.ReqId LEFT JOIN tblCar car ON car.CarId = f.CarId
  WHERE c.ReqType = 2 AND c.ReqId = FuelId AND c.EmpId = EmpId;
END //

CREATE PROCEDURE spGetFuelItemDetails(IN FuelId BIGINT, IN EmpId INT)
BEGIN
  SELECT i.FuelItemId, i.FuelId, i.JourneyDate, i.FromPlace, i.ToPlace, i.Purpose, i.Miles, i.Rate, i.Amount
  FROM tblFuelItemDetails i JOIN tblFuel f ON f.FuelId = i.FuelId
  WHERE i.FuelId = FuelId AND f.EmpId = EmpId
  ORDER BY i.FuelItemId;
END //

-- Claims of ReqTypes (comma separated): of EmpId, or (EmpId 0) of the employees UserId approves for the claim's type;
-- Status -1 = any; ActedBy 0 = anyone. Mode 'Asc' lists the oldest first.
CREATE PROCEDURE spGetExpFuelGrids(IN ReqTypes NVARCHAR(20), IN EmpId INT, IN UserId INT, IN Status INT, IN ActedBy INT,
  IN vLimit INT, IN PageNo INT, IN SearchString NVARCHAR(200), IN Mode NVARCHAR(20))
BEGIN
  DECLARE vRows INT DEFAULT IF(IFNULL(vLimit, 0) <= 0, 100000, vLimit);
  DECLARE vSkip INT DEFAULT IF(IFNULL(PageNo, 0) <= 1, 0, (PageNo - 1) * vRows);
  SELECT c.*, COUNT(*) OVER () AS TotalRows
  FROM vwExpFuelClaim c
  WHERE FIND_IN_SET(c.ReqType, ReqTypes) > 0
    AND IF(IFNULL(EmpId, 0) > 0, c.EmpId = EmpId,
           EXISTS (SELECT 1 FROM tblExpApprover a WHERE a.EmpId = c.EmpId AND a.ApproverId = UserId AND a.ReqType = c.ReqType))
    AND (IFNULL(Status, -1) = -1 OR c.Status = Status)
    AND (IFNULL(ActedBy, 0) = 0 OR c.ActionBy = ActedBy)
    AND (IFNULL(SearchString, '') = '' OR c.EmpName LIKE CONCAT('%', SearchString, '%')
         OR c.EmpCode LIKE CONCAT('%', SearchString, '%') OR c.Title LIKE CONCAT('%', SearchString, '%'))
  ORDER BY IF(Mode = 'Asc', 1, -1) * UNIX_TIMESTAMP(c.CreatedOn), IF(Mode = 'Asc', 1, -1) * c.ReqId, c.ReqType
  LIMIT vSkip, vRows;
END //

-- Totals per employee: EmpId, or (EmpId 0) the employees UserId approves.
CREATE PROCEDURE spGetEmpExpFuelTotal(IN EmpId INT, IN vLimit INT, IN PageNo INT, IN UserId INT, IN SearchString NVARCHAR(200),
  IN Mode NVARCHAR(20))
BEGIN
  DECLARE vRows INT DEFAULT IF(IFNULL(vLimit, 0) <= 0, 100000, vLimit);
  DECLARE vSkip INT DEFAULT IF(IFNULL(PageNo, 0) <= 1, 0, (PageNo - 1) * vRows);
  SELECT c.EmpId, c.EmpCode, c.EmpName,
         SUM(IF(c.ReqType <> 2, c.Amount, 0)) AS ExpenseTotal, SUM(IF(c.ReqType = 2, c.Amount, 0)) AS FuelTotal,
         SUM(IF(c.Status = 1, c.Amount, 0)) AS ApprovedTotal, SUM(IF(c.Status = 0, 1, 0)) AS PendingCount,
         COUNT(*) OVER () AS TotalRows
  FROM vwExpFuelClaim c
  WHERE IF(IFNULL(EmpId, 0) > 0, c.EmpId = EmpId,
           EXISTS (SELECT 1 FROM tblExpApprover a WHERE a.EmpId = c.EmpId AND a.ApproverId = UserId AND a.ReqType = c.ReqType))
    AND (IFNULL(SearchString, '') = '' OR c.EmpName LIKE CONCAT('%', SearchString, '%') OR c.EmpCode LIKE CONCAT('%', SearchString, '%'))
  GROUP BY c.EmpId, c.EmpCode, c.EmpName
  ORDER BY IF(Mode = 'Asc', 1, -1) * c.EmpId
  LIMIT vSkip, vRows;
END //

-- An employee's claims in a module (0 = all), with whether UserId approves that type for the employee.
CREATE PROCEDURE spGetEmployeeExpFuel(IN EmpId INT, IN UserId INT, IN ModuleId INT)
BEGIN
  SELECT c.*, IF(EXISTS (SELECT 1 FROM tblExpApprover a WHERE a.EmpId = c.EmpId AND a.ApproverId = UserId AND a.ReqType = c.ReqType), 1, 0) AS CanApprove
  FROM vwExpFuelClaim c
  WHERE c.EmpId = EmpId AND (IFNULL(ModuleId, 0) = 0 OR c.ModuleId = ModuleId)
  ORDER BY c.CreatedOn DESC, c.ReqId DESC;
END //

CREATE PROCEDURE spGetEmpLikeWise(IN EmpLike NVARCHAR(200))
BEGIN
  SELECT e.Id AS EmpId, e.Emp_Code AS EmpCode, CONCAT_WS(' ', e.FirstName, e.LastName) AS EmpName
  FROM tblEmployee e
  WHERE e.Status = 1 AND (e.Emp_Code LIKE CONCAT('%', EmpLike, '%') OR CONCAT_WS(' ', e.FirstName, e.LastName) LIKE CONCAT('%', EmpLike, '%'))
  ORDER BY EmpName
  LIMIT 50;
END //

-- An approver's decision on a pending claim of an employee whose claims of that type they approve.
CREATE PROCEDURE spStoreExpFuelCorrection(IN ReqType INT, IN ReqId BIGINT, IN Status INT, IN Remark NVARCHAR(1000), IN UserId INT)
BEGIN
  IF Status NOT IN (1, 2, 3) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Status must be 1 (approve), 2 (decline) or 3 (correction).';
  END IF;
  IF NOT EXISTS (SELECT 1 FROM vwExpFuelClaim c JOIN tblExpApprover a ON a.EmpId = c.EmpId AND a.ReqType = c.ReqType AND a.ApproverId = UserId
                 WHERE c.ReqId = ReqId AND IF(ReqType = 2, c.ReqType = 2, c.ReqType <> 2) AND c.Status IN (0, 3)) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'No pending claim found that you approve.';
  END IF;
  IF ReqType = 2 THEN
    UPDATE tblFuel f SET f.Status = Status, f.Remark = Remark, f.ActionBy = UserId, f.ActionOn = NOW() WHERE f.FuelId = ReqId;
  ELSE
    UPDATE tblExpense x SET x.Status = Status, x.Remark = Remark, x.ActionBy = UserId, x.ActionOn = NOW() WHERE x.ExpId = ReqId;
  END IF;
  INSERT INTO tblExpFuelCorrection (ReqType, ReqId, Status, Remark, ActionBy, ActionOn) VALUES (ReqType, ReqId, Status, Remark, UserId, NOW());
  SELECT CAST(LAST_INSERT_ID() AS SIGNED) AS ExpFuelReqId;
END //

CREATE PROCEDURE spGetExpFuelCorrection(IN ExpFuelReqId BIGINT)
BEGIN
  SELECT r.ExpFuelReqId, r.ReqType, r.ReqId, r.Status, r.Remark, r.ActionOn,
         CONCAT_WS(' ', a.FirstName, a.LastName) AS ActionBy, c.EmpId, c.EmpName, c.Title, c.Amount
  FROM tblExpFuelCorrection r
  LEFT JOIN tblEmployee a ON a.Id = r.ActionBy
  LEFT JOIN vwExpFuelClaim c ON c.ReqId = r.ReqId AND IF(r.ReqType = 2, c.ReqType = 2, c.ReqType <> 2)
  WHERE r.ExpFuelReqId = ExpFuelReqId;
END //

CREATE PROCEDURE spGetExpApprovalFlag(IN EmpId INT, IN UserId INT, IN ReqType INT)
BEGIN
  SELECT IF(EXISTS (SELECT 1 FROM tblExpApprover a WHERE a.EmpId = EmpId AND a.ApproverId = UserId AND a.ReqType = ReqType), 1, 0) AS ApprovalFlag;
END //

-- Cars
CREATE PROCEDURE spAddCarDetails(IN CarId BIGINT, IN EmpId INT, IN ModuleId INT, IN RegNo NVARCHAR(20), IN Make NVARCHAR(100),
  IN Model NVARCHAR(100), IN FuelType NVARCHAR(50), IN EngineCC INT, IN RatePerMile DECIMAL(18,2), IN Remark NVARCHAR(1000),
  IN FileName NVARCHAR(500), IN UserId INT)
BEGIN
  IF IFNULL(CarId, 0) = 0 THEN
    INSERT INTO tblCar (EmpId, ModuleId, RegNo, Make, Model, FuelType, EngineCC, RatePerMile, Remark, FileName, CreatedBy)
    VALUES (EmpId, IFNULL(ModuleId, 0), RegNo, Make, Model, FuelType, EngineCC, IFNULL(RatePerMile, 0.45), Remark, NULLIF(FileName, ''), UserId);
    SELECT CAST(LAST_INSERT_ID() AS SIGNED) AS CarId;
  ELSE
    UPDATE tblCar c SET c.RegNo = IFNULL(RegNo, c.RegNo), c.Make = IFNULL(Make, c.Make), c.Model = IFNULL(Model, c.Model),
      c.FuelType = IFNULL(FuelType, c.FuelType), c.EngineCC = IFNULL(EngineCC, c.EngineCC),
      c.RatePerMile = IFNULL(RatePerMile, c.RatePerMile), c.Remark = IFNULL(Remark, c.Remark)
    WHERE c.CarId = CarId AND c.EmpId = EmpId;
    IF ROW_COUNT() = 0 AND NOT EXISTS (SELECT 1 FROM tblCar c WHERE c.CarId = CarId AND c.EmpId = EmpId) THEN
      SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Car not found for the employee.';
    END IF;
    SELECT CarId;
  END IF;
END //

CREATE PROCEDURE spGetCarGrids(IN EmpId INT, IN ModuleId INT)
BEGIN
  SELECT c.CarId, c.RegNo, c.Make, c.Model, c.FuelType, c.EngineCC, c.RatePerMile
  FROM tblCar c
  WHERE c.EmpId = EmpId AND c.IsActive = 1 AND (IFNULL(ModuleId, 0) = 0 OR c.ModuleId = ModuleId)
  ORDER BY c.CarId;
END //

CREATE PROCEDURE spGetCarDetail(IN CarId BIGINT, IN EmpId INT, IN ModuleId INT)
BEGIN
  SELECT c.CarId, c.EmpId, c.ModuleId, c.RegNo, c.Make, c.Model, c.FuelType, c.EngineCC, c.RatePerMile,
         IFNULL(c.Remark, '') AS Remark, IFNULL(c.FileName, '') AS FileName,
         (SELECT COUNT(*) FROM tblFuel f WHERE f.CarId = c.CarId AND f.IsActive = 1) AS FuelClaims
  FROM tblCar c
  WHERE c.CarId = CarId AND c.EmpId = EmpId AND (IFNULL(ModuleId, 0) = 0 OR c.ModuleId = ModuleId);
END //

-- Company cards
CREATE PROCEDURE spAddCreditCard(IN EmpId INT, IN CardNo NVARCHAR(50), IN CardName NVARCHAR(100), IN ExpiryDate DATETIME,
  IN CardLimit DECIMAL(18,2), IN ReqType INT, IN Remark NVARCHAR(1000), IN FileName NVARCHAR(500), IN IsActive INT, IN UserId INT)
BEGIN
  IF IFNULL(CardNo, '') = '' THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Card number is required.';
  END IF;
  INSERT INTO tblCreditCard (EmpId, CardNo, CardName, ExpiryDate, CardLimit, ReqType, Remark, FileName, IsActive, CreatedBy)
  VALUES (EmpId, CardNo, CardName, ExpiryDate, CardLimit, ReqType, Remark, NULLIF(FileName, ''), IsActive, UserId);
  SELECT CAST(LAST_INSERT_ID() AS SIGNED) AS CreditCardId;
END //

CREATE PROCEDURE spGetEmpCreditCardData(IN EmpId INT, IN Status INT)
BEGIN
  SELECT cc.CreditCardId, cc.CardNo, cc.CardName, cc.ExpiryDate, cc.CardLimit, cc.ReqType, IFNULL(cc.FileName, '') AS FileName,
         (SELECT IFNULL(SUM(c.Amount), 0) FROM vwExpFuelClaim c WHERE c.CreditCardId = cc.CreditCardId) AS Spent
  FROM tblCreditCard cc
  WHERE cc.EmpId = EmpId AND cc.IsActive = Status
  ORDER BY cc.CreditCardId;
END //

CREATE PROCEDURE spGetCreditCard(IN CreditCardId BIGINT, IN EmpId INT)
BEGIN
  SELECT cc.CreditCardId, cc.EmpId, cc.CardNo, cc.CardName, cc.ExpiryDate, cc.CardLimit, cc.ReqType, cc.IsActive,
         IFNULL(cc.FileName, '') AS FileName
  FROM tblCreditCard cc
  WHERE cc.CreditCardId = CreditCardId AND cc.EmpId = EmpId;
END //

-- Claims charged to a card: Status -1 = any, ExpId 0 = all; Mode 'Asc' lists the oldest first.
CREATE PROCEDURE spGetCreditCardClaims(IN CreditCardId BIGINT, IN Status INT, IN ExpId BIGINT, IN Mode NVARCHAR(20))
BEGIN
  SELECT c.* FROM vwExpFuelClaim c
  WHERE c.CreditCardId = CreditCardId AND (IFNULL(Status, -1) = -1 OR c.Status = Status)
    AND (IFNULL(ExpId, 0) = 0 OR (c.ReqId = ExpId AND c.ReqType <> 2))
  ORDER BY IF(Mode = 'Asc', 1, -1) * c.ReqId, c.ReqType;
END //

-- Claims charged to a card whose documents are complete (Status 1) or not (0).
CREATE PROCEDURE spGetCredCardCompInComData(IN CreditCardId BIGINT, IN Status INT)
BEGIN
  SELECT c.* FROM vwExpFuelClaim c
  WHERE c.CreditCardId = CreditCardId AND c.DocComplete = Status
  ORDER BY c.ReqType, c.ReqId;
END //

-- BP numbers and bank data
CREATE PROCEDURE spAddBPNumber(IN EmpId INT, IN BPNumber NVARCHAR(50), IN BankName NVARCHAR(100), IN AccountName NVARCHAR(100),
  IN AccountNo NVARCHAR(20), IN SortCode NVARCHAR(20), IN UserId INT)
BEGIN
  INSERT INTO tblEmpBPNumber (EmpId, BPNumber, BankName, AccountName, AccountNo, SortCode, Status, RequestedBy, RequestedOn)
  VALUES (EmpId, NULLIF(BPNumber, ''), BankName, AccountName, AccountNo, SortCode, IF(IFNULL(BPNumber, '') = '', 0, 1), UserId, NOW())
  ON DUPLICATE KEY UPDATE
    BPNumber = IFNULL(NULLIF(VALUES(BPNumber), ''), tblEmpBPNumber.BPNumber),
    BankName = IFNULL(VALUES(BankName), tblEmpBPNumber.BankName),
    AccountName = IFNULL(VALUES(AccountName), tblEmpBPNumber.AccountName),
    AccountNo = IFNULL(VALUES(AccountNo), tblEmpBPNumber.AccountNo),
    SortCode = IFNULL(VALUES(SortCode), tblEmpBPNumber.SortCode),
    Status = IF(IFNULL(NULLIF(VALUES(BPNumber), ''), tblEmpBPNumber.BPNumber) IS NULL, 0, 1),
    UpdatedBy = VALUES(RequestedBy), UpdatedOn = NOW();
  SELECT b.EmpId, IFNULL(b.BPNumber, '') AS BPNumber, b.Status FROM tblEmpBPNumber b WHERE b.EmpId = EmpId;
END //

CREATE PROCEDURE spGetEXPBpNumber(IN EmpId INT)
BEGIN
  SELECT e.Id AS EmpId, IFNULL(b.BPNumber, '') AS BPNumber, IFNULL(b.Status, -1) AS Status
  FROM tblEmployee e LEFT JOIN tblEmpBPNumber b ON b.EmpId = e.Id
  WHERE e.Id = EmpId;
END //

-- The bank account payroll pays the employee to.
CREATE PROCEDURE spGetEmpBankData(IN EmpId INT)
BEGIN
  SELECT p.EmpId, IFNULL(p.AccountName, '') AS AccountName, IFNULL(p.AccountNo, '') AS AccountNo, IFNULL(p.SortCode, '') AS SortCode
  FROM tblEmpPayrollDetail p WHERE p.EmpId = EmpId;
END //

CREATE PROCEDURE spGetBPNEmpBankData(IN EmpId INT)
BEGIN
  SELECT b.EmpId, IFNULL(b.BPNumber, '') AS BPNumber, b.BankName, b.AccountName, b.AccountNo, b.SortCode, b.Status, b.RequestedOn
  FROM tblEmpBPNumber b WHERE b.EmpId = EmpId;
END //

-- BP number requests of the employees whose claims UserId approves.
CREATE PROCEDURE spGetBPNoReq(IN Status INT, IN UserId INT)
BEGIN
  SELECT b.EmpId, e.Emp_Code AS EmpCode, CONCAT_WS(' ', e.FirstName, e.LastName) AS EmpName, IFNULL(b.BPNumber, '') AS BPNumber,
         b.BankName, b.AccountName, b.AccountNo, b.SortCode, b.Status, b.RequestedOn
  FROM tblEmpBPNumber b JOIN tblEmployee e ON e.Id = b.EmpId
  WHERE b.Status = Status AND EXISTS (SELECT 1 FROM tblExpApprover a WHERE a.EmpId = b.EmpId AND a.ApproverId = UserId)
  ORDER BY b.RequestedOn, b.EmpId;
END //
DELIMITER ;
