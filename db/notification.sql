-- Notifications shown to an employee (optionally only while the employee holds a role), read and dismissed by them.
CREATE TABLE tblNotification (
  Id INT AUTO_INCREMENT PRIMARY KEY,
  ToEmpId INT NOT NULL,
  ToRoleId INT NULL,
  RequestBy INT NULL,
  RequestFor INT NULL,
  Message NVARCHAR(1000) NULL,
  ActionUrl NVARCHAR(500) NULL,
  Status NVARCHAR(50) NULL,
  NotificationType NVARCHAR(50) NULL,
  Remark NVARCHAR(1000) NULL,
  RequestedOn DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  ReadFlag INT NOT NULL DEFAULT 0,
  Dismissed INT NOT NULL DEFAULT 0
);

DELIMITER //
-- ---------------------------------------------------------------- Notifications.Notification
CREATE PROCEDURE spGetNotificationDetails(IN UserId INT, IN RoleId INT)
BEGIN
  SELECT n.Id, IFNULL(n.ActionUrl, '') AS ActionUrl,
         IFNULL(n.RequestBy, 0) AS RequestBy, TRIM(CONCAT(IFNULL(rb.FirstName, ''), ' ', IFNULL(rb.LastName, ''))) AS RequestedByName,
         IFNULL(n.RequestFor, 0) AS RequestFor, TRIM(CONCAT(IFNULL(rf.FirstName, ''), ' ', IFNULL(rf.LastName, ''))) AS RequestedForName,
         IFNULL(n.Status, '') AS Status, IFNULL(n.Message, '') AS Message, n.RequestedOn,
         IFNULL(n.NotificationType, '') AS NotificationType, IFNULL(n.Remark, '') AS Remark, n.ReadFlag
  FROM tblNotification n
  LEFT JOIN tblEmployee rb ON rb.Id = n.RequestBy
  LEFT JOIN tblEmployee rf ON rf.Id = n.RequestFor
  WHERE n.ToEmpId = UserId AND (n.ToRoleId IS NULL OR n.ToRoleId = RoleId) AND n.Dismissed = 0
  ORDER BY n.RequestedOn DESC, n.Id DESC;
END //

-- unread notifications not dismissed, of the user's role as spGetNotificationDetails lists them
CREATE PROCEDURE spGetNotificationCount(IN UserId INT)
BEGIN
  SELECT COUNT(*) AS NotiCount FROM tblNotification n WHERE n.ToEmpId = UserId AND n.ReadFlag = 0 AND n.Dismissed = 0
    AND (n.ToRoleId IS NULL OR n.ToRoleId IN (SELECT u.Role_Id FROM tblUser u WHERE u.Emp_Id = UserId));
END //

CREATE PROCEDURE spDismissNotification(IN NotificationId INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM tblNotification n WHERE n.Id = NotificationId) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Notification not found';
  END IF;
  UPDATE tblNotification SET Dismissed = 1 WHERE tblNotification.Id = NotificationId;
END //

CREATE PROCEDURE spDismissAllNotifications(IN UserId INT)
BEGIN
  UPDATE tblNotification SET Dismissed = 1 WHERE tblNotification.ToEmpId = UserId;
END //

CREATE PROCEDURE spSetNotificationReadFlag(IN NotificationId INT)
BEGIN
  IF NOT EXISTS (SELECT 1 FROM tblNotification n WHERE n.Id = NotificationId) THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'Notification not found';
  END IF;
  UPDATE tblNotification SET ReadFlag = 1 WHERE tblNotification.Id = NotificationId;
END //
DELIMITER ;
