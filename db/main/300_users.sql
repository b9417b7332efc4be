-- Users, roles, menus and their permissions (AppUser is in 010_core.sql).
-- A right (MISelect, MIInsert, MIModify, MIDelete, MIPrint, MIViewAdv, MIPost) holds a #YESNODENY code:
-- 0 no, 1 yes, 2 deny; a deny on any of a user's rows or roles outweighs a yes.

CREATE TABLE Software (
    SoftwareId varchar(50) NOT NULL PRIMARY KEY,
    SoftwareName nvarchar(200) NULL,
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

-- The menus as the designer draws them; MenuDesignerToMenuItem publishes them to MenuItem.
CREATE TABLE MenuDesignerItem (
    MenuDesignerItemID varchar(50) NOT NULL PRIMARY KEY,
    SoftwareId varchar(50) NULL,
    MenuName nvarchar(200) NULL,
    MenuDesc nvarchar(500) NULL,
    AppUserID varchar(50) NULL,
    ParentId varchar(50) NULL,
    MenuHeadId varchar(50) NULL,
    Type int NULL,
    FormType int NULL,
    FormId varchar(200) NULL,
    ReportId varchar(50) NULL,
    GQRptMastID varchar(50) NULL,
    CrystalFileName nvarchar(200) NULL,
    MethodName varchar(200) NULL,
    Parameter nvarchar(500) NULL,
    Parameter1 nvarchar(500) NULL,
    Parameter2 nvarchar(500) NULL,
    Parameter3 nvarchar(500) NULL,
    ParamCount int NULL DEFAULT 0,
    HasMdiParent int NULL DEFAULT 0,
    MISelect int NULL DEFAULT 0,
    MIInsert int NULL DEFAULT 0,
    MIModify int NULL DEFAULT 0,
    MIDelete int NULL DEFAULT 0,
    MIPrint int NULL DEFAULT 0,
    MIViewAdv int NULL DEFAULT 0,
    MIPost int NULL DEFAULT 0,
    RightsFor varchar(10) NULL,
    AuthenticationModule varchar(50) NULL,
    ModuleName nvarchar(100) NULL,
    FromTable varchar(100) NULL,
    SelectCondi nvarchar(500) NULL,
    EnableOption int NULL DEFAULT 0,
    ShortCut varchar(50) NULL,
    BreakBar int NULL DEFAULT 0,
    DesignedBy nvarchar(100) NULL,
    CreatedBy nvarchar(100) NULL,
    Qa nvarchar(100) NULL,
    TestBy nvarchar(100) NULL,
    PrintOrder int NULL,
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

-- The published menus that users are given rights to.
CREATE TABLE MenuItem (
    MenuItemID varchar(50) NOT NULL PRIMARY KEY,
    SoftwareId varchar(50) NULL,
    MenuName nvarchar(200) NULL,
    MenuDesc nvarchar(500) NULL,
    AppUserID varchar(50) NULL,
    ParentId varchar(50) NULL,
    MenuHeadId varchar(50) NULL,
    Type int NULL,
    FormType int NULL,
    FormId varchar(200) NULL,
    ReportId varchar(50) NULL,
    GQRptMastID varchar(50) NULL,
    CrystalFileName nvarchar(200) NULL,
    MethodName varchar(200) NULL,
    Parameter nvarchar(500) NULL,
    Parameter1 nvarchar(500) NULL,
    Parameter2 nvarchar(500) NULL,
    Parameter3 nvarchar(500) NULL,
    ParamCount int NULL DEFAULT 0,
    HasMdiParent int NULL DEFAULT 0,
    MISelect int NULL DEFAULT 0,
    MIInsert int NULL DEFAULT 0,
    MIModify int NULL DEFAULT 0,
    MIDelete int NULL DEFAULT 0,
    MIPrint int NULL DEFAULT 0,
    MIViewAdv int NULL DEFAULT 0,
    MIPost int NULL DEFAULT 0,
    RightsFor varchar(10) NULL,
    AuthenticationModule varchar(50) NULL,
    ModuleName nvarchar(100) NULL,
    FromTable varchar(100) NULL,
    SelectCondi nvarchar(500) NULL,
    EnableOption int NULL DEFAULT 0,
    ShortCut varchar(50) NULL,
    BreakBar int NULL DEFAULT 0,
    DesignedBy nvarchar(100) NULL,
    CreatedBy nvarchar(100) NULL,
    Qa nvarchar(100) NULL,
    TestBy nvarchar(100) NULL,
    PrintOrder int NULL,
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

-- Named sets of menus (menu packages).
CREATE TABLE PakageMast (
    PakageMastId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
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

CREATE TABLE Rolemast (
    RolemastID varchar(50) NOT NULL PRIMARY KEY,
    RoleName nvarchar(200) NULL,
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

-- The roles of a user.
CREATE TABLE UserRole (
    UserRoleID varchar(50) NOT NULL PRIMARY KEY,
    AppUserID varchar(50) NULL,
    RolemastID varchar(50) NULL,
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

-- Menu rights: of a role (RolemastID, no AppUserID) or of a user (AppUserID).
CREATE TABLE UserM (
    UserMID varchar(50) NOT NULL PRIMARY KEY,
    AppUserID varchar(50) NULL,
    RolemastID varchar(50) NULL,
    MenuItemID varchar(50) NULL,
    Type int NULL,
    MISelect int NULL DEFAULT 0,
    MIInsert int NULL DEFAULT 0,
    MIModify int NULL DEFAULT 0,
    MIDelete int NULL DEFAULT 0,
    MIPrint int NULL DEFAULT 0,
    MIViewAdv int NULL DEFAULT 0,
    MIPost int NULL DEFAULT 0,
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

-- The accounts (AcMastId) or generic masters (AllMastId) to which a user's menu right is limited.
CREATE TABLE AcPermission (
    AcPermissionId varchar(50) NOT NULL PRIMARY KEY,
    AppUserID varchar(50) NULL,
    UserMId varchar(50) NULL,
    MenuItemId varchar(50) NULL,
    FactTableId varchar(50) NULL,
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

CREATE TABLE Favorite (
    FavoriteId varchar(50) NOT NULL PRIMARY KEY,
    AppUserId varchar(50) NULL,
    MenuItemId varchar(50) NULL,
    PrintOrder int NULL,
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

-- The UI forms (FormId: the form's class name) and report definitions.
CREATE TABLE Form (
    FormId varchar(200) NOT NULL PRIMARY KEY,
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

CREATE TABLE Report (
    ReportId varchar(200) NOT NULL PRIMARY KEY,
    FormId varchar(200) NULL,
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

-- Report sources and their file names.
CREATE TABLE Source (
    SourceId varchar(50) NOT NULL PRIMARY KEY,
    Fname nvarchar(300) NULL,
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

-- Every live menu right of a user: the user's own rows and those of the user's roles.
CREATE VIEW UserMenuRight
AS
SELECT UserM.AppUserID, UserM.MenuItemID, UserM.MISelect, UserM.MIInsert, UserM.MIModify, UserM.MIDelete,
    UserM.MIPrint, UserM.MIViewAdv, UserM.MIPost
FROM UserM
WHERE UserM.AppUserID IS NOT NULL AND UserM.R = 0 AND UserM.T = 0
UNION ALL
SELECT UserRole.AppUserID, UserM.MenuItemID, UserM.MISelect, UserM.MIInsert, UserM.MIModify, UserM.MIDelete,
    UserM.MIPrint, UserM.MIViewAdv, UserM.MIPost
FROM UserRole
INNER JOIN Rolemast ON Rolemast.RolemastID = UserRole.RolemastID AND Rolemast.R = 0 AND Rolemast.T = 0
INNER JOIN UserM ON UserM.RolemastID = UserRole.RolemastID AND UserM.AppUserID IS NULL AND UserM.R = 0 AND UserM.T = 0
WHERE UserRole.R = 0 AND UserRole.T = 0
GO

-- A user's effective rights on the menus (all, those for @rightsfor, or one): 1 where some row gives yes and
-- none denies. The administrator (#ADMIN or a holder of #ADMINROLE) has every right on every menu.
CREATE PROCEDURE GetPermissionByAppUserID @appUserID varchar(50), @rightsfor varchar(10) = NULL, @menuItemId varchar(50) = NULL
AS
BEGIN
    DECLARE @isAdmin int
    SET @isAdmin = 0
    IF @appUserID = '#ADMIN' OR EXISTS (SELECT UserRoleID FROM UserRole WHERE AppUserID = @appUserID AND RolemastID = '#ADMINROLE' AND R = 0 AND T = 0)
        SET @isAdmin = 1

    SELECT MenuItem.MenuItemID, MenuItem.MenuName, MenuItem.ParentId, MenuItem.Type, MenuItem.FormId, MenuItem.FormType,
        MenuItem.MethodName, MenuItem.Parameter, MenuItem.ParamCount, MenuItem.HasMdiParent, MenuItem.ReportId,
        MenuItem.RightsFor, MenuItem.SoftwareId, MenuItem.PrintOrder, MenuItem.ShortCut,
        CASE WHEN @isAdmin = 1 OR MAX(UserMenuRight.MISelect) = 1 THEN 1 ELSE 0 END AS MISelect,
        CASE WHEN @isAdmin = 1 OR MAX(UserMenuRight.MIInsert) = 1 THEN 1 ELSE 0 END AS MIInsert,
        CASE WHEN @isAdmin = 1 OR MAX(UserMenuRight.MIModify) = 1 THEN 1 ELSE 0 END AS MIModify,
        CASE WHEN @isAdmin = 1 OR MAX(UserMenuRight.MIDelete) = 1 THEN 1 ELSE 0 END AS MIDelete,
        CASE WHEN @isAdmin = 1 OR MAX(UserMenuRight.MIPrint) = 1 THEN 1 ELSE 0 END AS MIPrint,
        CASE WHEN @isAdmin = 1 OR MAX(UserMenuRight.MIViewAdv) = 1 THEN 1 ELSE 0 END AS MIViewAdv,
        CASE WHEN @isAdmin = 1 OR MAX(UserMenuRight.MIPost) = 1 THEN 1 ELSE 0 END AS MIPost
    FROM MenuItem
    LEFT OUTER JOIN UserMenuRight ON UserMenuRight.MenuItemID = MenuItem.MenuItemID AND UserMenuRight.AppUserID = @appUserID
    WHERE MenuItem.R = 0 AND MenuItem.T = 0
        AND (@rightsfor IS NULL OR MenuItem.RightsFor = @rightsfor)
        AND (@menuItemId IS NULL OR MenuItem.MenuItemID = @menuItemId)
        AND (@isAdmin = 1 OR UserMenuRight.MenuItemID IS NOT NULL)
    GROUP BY MenuItem.MenuItemID, MenuItem.MenuName, MenuItem.ParentId, MenuItem.Type, MenuItem.FormId, MenuItem.FormType,
        MenuItem.MethodName, MenuItem.Parameter, MenuItem.ParamCount, MenuItem.HasMdiParent, MenuItem.ReportId,
        MenuItem.RightsFor, MenuItem.SoftwareId, MenuItem.PrintOrder, MenuItem.ShortCut
    ORDER BY MenuItem.PrintOrder, MenuItem.MenuName
END
GO

-- The sub-options of a menu: the user's effective rights on them, or their designed rights when no user is named.
CREATE PROCEDURE GetSubPermission @appUserID varchar(50) = NULL, @menuItemId varchar(50)
AS
BEGIN
    IF @appUserID IS NULL
        SELECT MenuItemID, MenuName, ParentId, Type, FormId, MethodName, PrintOrder,
            MISelect, MIInsert, MIModify, MIDelete, MIPrint, MIViewAdv, MIPost
        FROM MenuItem
        WHERE ParentId = @menuItemId AND R = 0 AND T = 0
        ORDER BY PrintOrder, MenuName
    ELSE
        SELECT MenuItem.MenuItemID, MenuItem.MenuName, MenuItem.ParentId, MenuItem.Type, MenuItem.FormId, MenuItem.MethodName, MenuItem.PrintOrder,
            CASE WHEN MAX(UserMenuRight.MISelect) = 1 THEN 1 ELSE 0 END AS MISelect,
            CASE WHEN MAX(UserMenuRight.MIInsert) = 1 THEN 1 ELSE 0 END AS MIInsert,
            CASE WHEN MAX(UserMenuRight.MIModify) = 1 THEN 1 ELSE 0 END AS MIModify,
            CASE WHEN MAX(UserMenuRight.MIDelete) = 1 THEN 1 ELSE 0 END AS MIDelete,
            CASE WHEN MAX(UserMenuRight.MIPrint) = 1 THEN 1 ELSE 0 END AS MIPrint,
            CASE WHEN MAX(UserMenuRight.MIViewAdv) = 1 THEN 1 ELSE 0 END AS MIViewAdv,
            CASE WHEN MAX(UserMenuRight.MIPost) = 1 THEN 1 ELSE 0 END AS MIPost
        FROM MenuItem
        INNER JOIN UserMenuRight ON UserMenuRight.MenuItemID = MenuItem.MenuItemID AND UserMenuRight.AppUserID = @appUserID
        WHERE MenuItem.ParentId = @menuItemId AND MenuItem.R = 0 AND MenuItem.T = 0
        GROUP BY MenuItem.MenuItemID, MenuItem.MenuName, MenuItem.ParentId, MenuItem.Type, MenuItem.FormId, MenuItem.MethodName, MenuItem.PrintOrder
        ORDER BY MenuItem.PrintOrder, MenuItem.MenuName
END
GO

-- The user's rights on a menu for one account: none when the user's right on the menu is limited to other accounts.
CREATE PROCEDURE GetAcPermissionByAppUserID @appUserID varchar(50), @menuItemId varchar(50), @acMastID varchar(50)
AS
BEGIN
    IF EXISTS (SELECT AcPermissionId FROM AcPermission WHERE AppUserID = @appUserID AND MenuItemId = @menuItemId AND R = 0 AND T = 0)
        AND NOT EXISTS (SELECT AcPermissionId FROM AcPermission WHERE AppUserID = @appUserID AND MenuItemId = @menuItemId AND FactTableId = @acMastID AND R = 0 AND T = 0)
        SELECT @appUserID AS AppUserID, @menuItemId AS MenuItemID WHERE 1 = 0
    ELSE
        EXEC GetPermissionByAppUserID @appUserID, NULL, @menuItemId
END
GO

-- The user's rights on a menu for one generic master: none when the user's right on the menu is limited to others.
CREATE PROCEDURE GetAllPermissionByAppUserID @appUserID varchar(50), @menuItemId varchar(50), @allMastID varchar(50)
AS
BEGIN
    IF EXISTS (SELECT AcPermissionId FROM AcPermission WHERE AppUserID = @appUserID AND MenuItemId = @menuItemId AND R = 0 AND T = 0)
        AND NOT EXISTS (SELECT AcPermissionId FROM AcPermission WHERE AppUserID = @appUserID AND MenuItemId = @menuItemId AND FactTableId = @allMastID AND R = 0 AND T = 0)
        SELECT @appUserID AS AppUserID, @menuItemId AS MenuItemID WHERE 1 = 0
    ELSE
        EXEC GetPermissionByAppUserID @appUserID, NULL, @menuItemId
END
GO

-- The menus of a software for assigning rights, groups before items.
CREATE PROCEDURE GetMenuListOrderByType @RightsFor varchar(10) = NULL, @SoftwareId varchar(50) = NULL
AS
BEGIN
    SELECT MenuItem.MenuItemID, MenuItem.MenuName, MenuItem.ParentId, Parent.MenuName AS MenuParentName, MenuItem.Type,
        MenuItem.MISelect, MenuItem.MIInsert, MenuItem.MIModify, MenuItem.MIDelete, MenuItem.MIPrint, MenuItem.MIViewAdv,
        MenuItem.MIPost, MenuItem.PrintOrder, MenuItem.SoftwareId
    FROM MenuItem
    LEFT OUTER JOIN MenuItem AS Parent ON Parent.MenuItemID = MenuItem.ParentId
    WHERE MenuItem.R = 0 AND MenuItem.T = 0
        AND (@RightsFor IS NULL OR MenuItem.RightsFor = @RightsFor)
        AND (@SoftwareId IS NULL OR MenuItem.SoftwareId = @SoftwareId)
    ORDER BY MenuItem.Type, MenuItem.PrintOrder, MenuItem.MenuName
END
GO

-- Publishes the designed menus: each live MenuDesignerItem replaces the MenuItem of the same id.
CREATE PROCEDURE MenuDesignerToMenuItem
AS
BEGIN
    DELETE FROM MenuItem WHERE MenuItemID IN (SELECT MenuDesignerItemID FROM MenuDesignerItem)
    INSERT INTO MenuItem (MenuItemID, SoftwareId, MenuName, MenuDesc, AppUserID, ParentId, MenuHeadId, Type, FormType, FormId,
        ReportId, GQRptMastID, CrystalFileName, MethodName, Parameter, Parameter1, Parameter2, Parameter3, ParamCount, HasMdiParent,
        MISelect, MIInsert, MIModify, MIDelete, MIPrint, MIViewAdv, MIPost, RightsFor, AuthenticationModule, ModuleName, FromTable,
        SelectCondi, EnableOption, ShortCut, BreakBar, DesignedBy, CreatedBy, Qa, TestBy, PrintOrder, LocId, mid, uid, SlNo, R, T,
        TNo, EDT, PhId)
    SELECT MenuDesignerItemID, SoftwareId, MenuName, MenuDesc, AppUserID, ParentId, MenuHeadId, Type, FormType, FormId,
        ReportId, GQRptMastID, CrystalFileName, MethodName, Parameter, Parameter1, Parameter2, Parameter3, ParamCount, HasMdiParent,
        MISelect, MIInsert, MIModify, MIDelete, MIPrint, MIViewAdv, MIPost, RightsFor, AuthenticationModule, ModuleName, FromTable,
        SelectCondi, EnableOption, ShortCut, BreakBar, DesignedBy, CreatedBy, Qa, TestBy, PrintOrder, LocId, mid, uid, SlNo, R, T,
        TNo, EDT, PhId
    FROM MenuDesignerItem
    WHERE R = 0
END
GO

-- The administrator role that UserDB.hasAdminRole and GetPermissionByAppUserID look for.
INSERT INTO Rolemast (RolemastID, RoleName, R, T) VALUES ('#ADMINROLE', 'ADMINISTRATOR', 0, 0)
GO

-- The codes of a right that GetPermissionByAppUserID and its kin interpret (the #YESNODENY pick-list).
INSERT INTO PLCodeMast (PLCodeMastId, PLCodeName, PLEntityId, PLCode, IntCode, Type, R, T)
VALUES ('#YESNODENY', 'YES / NO / DENY', '#YESNODENY', NULL, 0, 1, 0, 0)
GO
INSERT INTO PLCodeMast (PLCodeMastId, PLCodeName, PLParentId, PLEntityId, PLCode, IntCode, Type, R, T)
VALUES ('#YESNODENY0', 'NO', '#YESNODENY', '#YESNODENY', 'N', 0, 2, 0, 0)
GO
INSERT INTO PLCodeMast (PLCodeMastId, PLCodeName, PLParentId, PLEntityId, PLCode, IntCode, Type, R, T)
VALUES ('#YESNODENY1', 'YES', '#YESNODENY', '#YESNODENY', 'Y', 1, 2, 0, 0)
GO
INSERT INTO PLCodeMast (PLCodeMastId, PLCodeName, PLParentId, PLEntityId, PLCode, IntCode, Type, R, T)
VALUES ('#YESNODENY2', 'DENY', '#YESNODENY', '#YESNODENY', 'D', 2, 2, 0, 0)
GO

-- The YES / NO pick-list of settings and menu rules (ConfigMastDB.getYesNo and its kin).
INSERT INTO PLCodeMast (PLCodeMastId, PLCodeName, PLEntityId, PLCode, IntCode, Type, R, T)
VALUES ('#YESNO', 'YES / NO', '#YESNO', NULL, 0, 1, 0, 0)
GO
INSERT INTO PLCodeMast (PLCodeMastId, PLCodeName, PLParentId, PLEntityId, PLCode, IntCode, Type, R, T)
VALUES ('#YESNO0', 'NO', '#YESNO', '#YESNO', 'N', 0, 2, 0, 0)
GO
INSERT INTO PLCodeMast (PLCodeMastId, PLCodeName, PLParentId, PLEntityId, PLCode, IntCode, Type, R, T)
VALUES ('#YESNO1', 'YES', '#YESNO', '#YESNO', 'Y', 1, 2, 0, 0)
GO
