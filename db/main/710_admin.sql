-- Administration: schedulers, version upgrades (one-time scripts, software modules, installer notes), the
-- support-call log, authorised devices, the customer connection list of the developer checks and the
-- maintenance procedures.

-- A scheduled job of the server-side scheduler and its last status.
CREATE TABLE ScheduleMast (
    ScheduleMastId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
    Status nvarchar(100) NULL,
    LastRunDt datetime NULL,
    LocId varchar(50) NULL,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    TNo varchar(30) NULL,
    EDT datetime NULL,
    CDT datetime NULL DEFAULT GETDATE(),
    PhId varchar(20) NULL
)
GO

-- A message (SMS) scheduler: when it last ran, and the entry time and TNo it has sent up to.
CREATE TABLE SMSMast (
    SMSMastId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
    LastExDt datetime NULL,
    InnerLEDt datetime NULL,
    InnerLTNo varchar(30) NULL,
    LocId varchar(50) NULL,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    TNo varchar(30) NULL,
    EDT datetime NULL,
    CDT datetime NULL DEFAULT GETDATE(),
    PhId varchar(20) NULL
)
GO

-- The upgrade scripts already run on this database, by file name.
CREATE TABLE OneTimeScript (
    OneTimeScriptId varchar(50) NOT NULL PRIMARY KEY,
    ScriptName nvarchar(260) NULL,
    RunDt datetime NULL,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    TNo varchar(30) NULL,
    EDT datetime NULL,
    CDT datetime NULL DEFAULT GETDATE(),
    PhId varchar(20) NULL
)
GO

-- The DataSet classes of each module that an upgrade tests against the schema (all software when SoftwareId is NULL).
CREATE TABLE SoftwareModule (
    SoftwareModuleId varchar(50) NOT NULL PRIMARY KEY,
    SoftwareId varchar(50) NULL,
    ModuleName nvarchar(200) NULL,
    RefDsClassName varchar(200) NULL,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    TNo varchar(30) NULL,
    EDT datetime NULL,
    CDT datetime NULL DEFAULT GETDATE(),
    PhId varchar(20) NULL
)
GO

-- A developer's note shown by the installer of an upgrade.
CREATE TABLE InstallerNote (
    InstallerNoteId varchar(50) NOT NULL PRIMARY KEY,
    ModuleId varchar(50) NULL,
    DevDesc nvarchar(max) NULL,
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

-- A call to the support team.
CREATE TABLE SupportLog (
    SupportLogId varchar(50) NOT NULL PRIMARY KEY,
    SupportTeamId varchar(50) NULL,
    CallDt datetime NULL,
    ContactName nvarchar(200) NULL,
    Subject nvarchar(500) NULL,
    Remark nvarchar(max) NULL,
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

-- A device (system name and MAC id) that may run the application, and from which path.
CREATE TABLE AuthDevice (
    AuthDeviceId varchar(50) NOT NULL PRIMARY KEY,
    SysName nvarchar(200) NULL,
    MacId varchar(50) NULL,
    AppPath nvarchar(500) NULL,
    IsAuthDevice int NULL DEFAULT 0,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    TNo varchar(30) NULL,
    EDT datetime NULL,
    CDT datetime NULL DEFAULT GETDATE(),
    PhId varchar(20) NULL
)
GO

-- The connection string of each customer database (the developer checks of TestDB).
CREATE TABLE AisCust (
    AisCustId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
    ConStr nvarchar(1000) NULL,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    CDT datetime NULL DEFAULT GETDATE()
)
GO

-- Reorganises the indexes of every user table and refreshes its statistics (after a package import).
CREATE PROCEDURE ReorganizeAndSetIndex
AS
BEGIN
    DECLARE @name sysname, @sql nvarchar(max)
    DECLARE tbls CURSOR LOCAL FAST_FORWARD FOR
        SELECT name FROM sysobjects WHERE xtype = 'U' ORDER BY name
    OPEN tbls
    FETCH NEXT FROM tbls INTO @name
    WHILE @@FETCH_STATUS = 0
    BEGIN
        SET @sql = N'ALTER INDEX ALL ON ' + QUOTENAME(@name) + N' REORGANIZE'
        EXEC sp_executesql @sql
        SET @sql = N'UPDATE STATISTICS ' + QUOTENAME(@name)
        EXEC sp_executesql @sql
        FETCH NEXT FROM tbls INTO @name
    END
    CLOSE tbls
    DEALLOCATE tbls
END
GO

-- Purges the deleted rows of every user table: R 2 (deleted by another user), 4 (deleted copy), 5 (deleted marker).
CREATE PROCEDURE deletDeletedRecords
AS
BEGIN
    DECLARE @name sysname, @sql nvarchar(max)
    DECLARE tbls CURSOR LOCAL FAST_FORWARD FOR
        SELECT sysobjects.name FROM sysobjects INNER JOIN syscolumns ON sysobjects.id = syscolumns.id
        WHERE sysobjects.xtype = 'U' AND syscolumns.name = 'R' ORDER BY sysobjects.name
    OPEN tbls
    FETCH NEXT FROM tbls INTO @name
    WHILE @@FETCH_STATUS = 0
    BEGIN
        SET @sql = N'DELETE FROM ' + QUOTENAME(@name) + N' WHERE R IN (2, 4, 5)'
        EXEC sp_executesql @sql
        FETCH NEXT FROM tbls INTO @name
    END
    CLOSE tbls
    DEALLOCATE tbls
END
GO

-- Rebuilds the account tree (AcList) from AcMast as AccountDB.post builds it: one row per ancestor of each live
-- account, Slno 1 for its parent, 2 for the parent's parent, and so on up to the root.
CREATE PROCEDURE GenerateAcTree
AS
BEGIN
    DECLARE @depth int
    DELETE FROM AcList
    INSERT INTO AcList (AcListId, AcParentId, AcMastId, Slno, T, R, TNo, EDT, LocId)
    SELECT AcMastId + '_1', AcParentId, AcMastId, 1, 0, 0, TNo, EDT, LocId FROM AcMast WHERE R = 0
    SET @depth = 1
    WHILE @depth < 100 AND EXISTS (SELECT AcList.AcListId FROM AcList INNER JOIN AcMast ON AcMast.AcMastId = AcList.AcParentId
        WHERE AcList.Slno = @depth AND AcMast.R = 0 AND ISNULL(AcMast.AcParentId, '') <> '')
    BEGIN
        INSERT INTO AcList (AcListId, AcParentId, AcMastId, Slno, T, R, TNo, EDT, LocId)
        SELECT AcList.AcMastId + '_' + CAST(@depth + 1 AS varchar(10)), AcMast.AcParentId, AcList.AcMastId, @depth + 1, 0, 0, AcList.TNo, AcList.EDT, AcList.LocId
        FROM AcList INNER JOIN AcMast ON AcMast.AcMastId = AcList.AcParentId
        WHERE AcList.Slno = @depth AND AcMast.R = 0 AND ISNULL(AcMast.AcParentId, '') <> ''
        SET @depth = @depth + 1
    END
END
GO

-- Rebuilds the generic-master tree (AllList) from AllMast the same way (AllmastDB.prepareAllList).
CREATE PROCEDURE GenerateAllTree
AS
BEGIN
    DECLARE @depth int
    DELETE FROM AllList
    INSERT INTO AllList (AllListId, AllParentId, AllMastId, Slno, T, R, TNo, EDT, LocId)
    SELECT AllMastId + '_1', AllParentId, AllMastId, 1, 0, 0, TNo, EDT, LocId FROM AllMast WHERE R = 0
    SET @depth = 1
    WHILE @depth < 100 AND EXISTS (SELECT AllList.AllListId FROM AllList INNER JOIN AllMast ON AllMast.AllMastId = AllList.AllParentId
        WHERE AllList.Slno = @depth AND AllMast.R = 0 AND ISNULL(AllMast.AllParentId, '') <> '')
    BEGIN
        INSERT INTO AllList (AllListId, AllParentId, AllMastId, Slno, T, R, TNo, EDT, LocId)
        SELECT AllList.AllMastId + '_' + CAST(@depth + 1 AS varchar(10)), AllMast.AllParentId, AllList.AllMastId, @depth + 1, 0, 0, AllList.TNo, AllList.EDT, AllList.LocId
        FROM AllList INNER JOIN AllMast ON AllMast.AllMastId = AllList.AllParentId
        WHERE AllList.Slno = @depth AND AllMast.R = 0 AND ISNULL(AllMast.AllParentId, '') <> ''
        SET @depth = @depth + 1
    END
END
GO
