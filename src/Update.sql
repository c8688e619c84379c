CREATE TABLE IF NOT EXISTS User(Name TEXT NOT NULL UNIQUE, Password TEXT, CreatTime DATETIME, LastLoginTime DATETIME, Role INT, CardNo TEXT, ItemOne TEXT, ItemTwo TEXT);
CREATE TABLE IF NOT EXISTS UserRole(RoleID INT NOT NULL UNIQUE, RoleType TEXT, Level INT, Description TEXT);
CREATE TABLE IF NOT EXISTS Control__Role_Right(ControlID TEXT NOT NULL, RoleId INT NOT NULL, IsEnable BIT, IsVisible BIT, UNIQUE(ControlID, RoleId));
INSERT OR IGNORE INTO UserRole(RoleID, RoleType, Level, Description) VALUES(0, 'Administrator', 0, 'Administrator');
INSERT OR IGNORE INTO UserRole(RoleID, RoleType, Level, Description) VALUES(1, 'Engineer', 1, 'Engineer');
INSERT OR IGNORE INTO UserRole(RoleID, RoleType, Level, Description) VALUES(2, 'Operator', 2, 'Operator');
INSERT OR IGNORE INTO User(Name, Password, CreatTime, Role, CardNo) VALUES('Admin', 'MR4+Ch9uRnA=', '2024-01-01 00:00:00', 0, '');
INSERT OR IGNORE INTO User(Name, Password, CreatTime, Role, CardNo) VALUES('Engineer', 'MR4+Ch9uRnA=', '2024-01-01 00:00:01', 1, '');
INSERT OR IGNORE INTO User(Name, Password, CreatTime, Role, CardNo) VALUES('Operator', 'MR4+Ch9uRnA=', '2024-01-01 00:00:02', 2, '');
