-- Changes waiting for authorisation: the latest description (LogMast) of each row changed through a
-- menu that needs authorisation (MenuItem.AuthenticationModule set), with the menu and the user's name.
CREATE VIEW AuthenMast
AS
SELECT LogMast.LogMastId, LogMast.FactTableId, LogMast.FactTblName, LogMast.LogDesc, LogMast.EDT, LogMast.mid AS MId,
    LogMast.uid, AppUser.AppUserName AS Un, MenuItem.MenuName, MenuItem.ParentId, MenuItem.FormId, MenuItem.AuthenticationModule,
    LogMast.LocId, LogMast.R, LogMast.T, LogMast.TNo
FROM LogMast
INNER JOIN MenuItem ON LogMast.mid = MenuItem.MenuItemID AND MenuItem.R = 0
LEFT OUTER JOIN AppUser ON LogMast.uid = AppUser.AppUserID
WHERE ISNULL(MenuItem.AuthenticationModule, '') NOT IN ('', '0')
GO

-- The rules (ConfigMast) that a change described in LogMast answered: the user's response and remark.
CREATE TABLE LogDet (
    LogDetId varchar(50) NOT NULL PRIMARY KEY,
    LogMastId varchar(50) NULL,
    FactTableId varchar(50) NULL,
    FactTblName varchar(100) NULL,
    ConfigMastId varchar(50) NULL,
    Response nvarchar(200) NULL,
    Remark nvarchar(500) NULL,
    LocId varchar(50) NULL,
    mid varchar(50) NULL,
    uid varchar(50) NULL,
    SlNo int NULL,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    TNo varchar(30) NULL,
    EDT datetime NULL,
    CDT datetime NULL DEFAULT GETDATE(),
    PhId varchar(20) NULL
)
GO

-- The details of the changes waiting for authorisation: each rule answered, with its name and message.
CREATE VIEW AuthenDet
AS
SELECT LogDet.LogDetId, LogDet.LogMastId, LogDet.FactTableId, LogDet.ConfigMastId, LogDet.Response, LogDet.Remark,
    ConfigMast.ConfigName AS Name, ConfigMast.ErrorMessage, LogDet.LocId, LogDet.R, LogDet.T, LogDet.TNo
FROM LogDet
INNER JOIN AuthenMast ON LogDet.LogMastId = AuthenMast.LogMastId
LEFT OUTER JOIN ConfigMast ON LogDet.ConfigMastId = ConfigMast.ConfigMastID
GO

-- Accounts posted in entry mode (R 10/11), waiting for authorisation.
CREATE VIEW AuthBalAcmast
AS
SELECT AcMastId, Account, Name, Type, AcParentId, AcSuperId, SecId, UcId, LocId, mid, uid, EDT, R, T, TNo
FROM AcMast
WHERE R IN (10, 11)
GO

-- Parties posted in entry mode (R 10/11), waiting for authorisation.
CREATE VIEW AuthBalPartyMast
AS
SELECT PartyMastId, PartyNo, Name, UcId, LocId, mid, uid, EDT, R, T, TNo
FROM PartyMast
WHERE R IN (10, 11)
GO
