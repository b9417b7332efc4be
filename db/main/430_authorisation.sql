-- Changes waiting for authorisation (job 54): the latest description (LogMast) of each row changed through a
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
