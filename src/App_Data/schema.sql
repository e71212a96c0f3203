-- The Test Method master's database; the start and test commands load it as MariaDB's root.
CREATE DATABASE IF NOT EXISTS lims;
CREATE USER IF NOT EXISTS 'lims'@'localhost' IDENTIFIED BY 'lims';
GRANT ALL ON lims.* TO 'lims'@'localhost';
USE lims;

CREATE TABLE IF NOT EXISTS tbTestMethodMaster (
  TestMethodID INT AUTO_INCREMENT PRIMARY KEY,
  TestMethodNm VARCHAR(150) NOT NULL
);

CREATE TABLE IF NOT EXISTS tbAuditData (
  AuditId INT AUTO_INCREMENT PRIMARY KEY,
  UserId INT NOT NULL,
  AuditDate VARCHAR(20) NOT NULL,
  ActionCategory INT NOT NULL,
  RecordId INT NOT NULL,
  Operation VARCHAR(150) NOT NULL,
  ActionComment INT NOT NULL,
  Status VARCHAR(20) NOT NULL
);

-- flag 1 saves, 2 lists, 3 reads one, 4 deletes, 5 updates. ResultId: 1 saved or updated,
-- 2 the name exists, 0 deleted. OutParaID and OutParaTable name the row for the audit trail.
DROP PROCEDURE IF EXISTS sp_tbTestMethodMasterMaster;
DELIMITER //
CREATE PROCEDURE sp_tbTestMethodMasterMaster(IN flag INT, IN TestMethodID INT, IN TestMethodNm VARCHAR(150),
  OUT ResultId INT, OUT OutParaID VARCHAR(150), OUT OutParaTable VARCHAR(150))
BEGIN
  SET ResultId = 0, OutParaID = TestMethodID, OutParaTable = 'tbTestMethodMaster';
  IF flag = 1 OR flag = 5 THEN
    IF EXISTS (SELECT 1 FROM tbTestMethodMaster WHERE tbTestMethodMaster.TestMethodNm = TestMethodNm
               AND (flag = 1 OR tbTestMethodMaster.TestMethodID <> TestMethodID)) THEN
      SET ResultId = 2;
    ELSEIF flag = 1 THEN
      INSERT INTO tbTestMethodMaster (TestMethodNm) VALUES (TestMethodNm);
      SET ResultId = 1, OutParaID = LAST_INSERT_ID();
    ELSE
      UPDATE tbTestMethodMaster SET tbTestMethodMaster.TestMethodNm = TestMethodNm
       WHERE tbTestMethodMaster.TestMethodID = TestMethodID;
      SET ResultId = 1;
    END IF;
  ELSEIF flag = 2 THEN
    SELECT tbTestMethodMaster.TestMethodID, tbTestMethodMaster.TestMethodNm FROM tbTestMethodMaster
     ORDER BY tbTestMethodMaster.TestMethodID DESC;
  ELSEIF flag = 3 THEN
    SELECT tbTestMethodMaster.TestMethodID, tbTestMethodMaster.TestMethodNm FROM tbTestMethodMaster
     WHERE tbTestMethodMaster.TestMethodID = TestMethodID;
  ELSEIF flag = 4 THEN
    DELETE FROM tbTestMethodMaster WHERE tbTestMethodMaster.TestMethodID = TestMethodID;
  END IF;
END //
DELIMITER ;
