-- Expense claims: items, fuel claims and company credit cards, with the documents uploaded for them.
CREATE TABLE tblExpItemDetails (
  ExpItemDetId BIGINT AUTO_INCREMENT PRIMARY KEY,
  ExpId BIGINT NULL,
  ItemName NVARCHAR(200) NULL,
  Amount DECIMAL(18,2) NULL,
  FileName NVARCHAR(500) NULL
);

CREATE TABLE tblFuel (
  FuelId BIGINT AUTO_INCREMENT PRIMARY KEY,
  EmpId BIGINT NULL,
  Amount DECIMAL(18,2) NULL,
  FileName NVARCHAR(500) NULL
);

CREATE TABLE tblCreditCard (
  CreditCardId BIGINT AUTO_INCREMENT PRIMARY KEY,
  EmpId BIGINT NULL,
  CardNo NVARCHAR(50) NULL,
  FileName NVARCHAR(500) NULL
);

DELIMITER //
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
DELIMITER ;
