-- The company database: tables, views and procedures of the save path that every post takes.
-- Conventions: ids are client-side strings; every table carries R (0 live, 1 old version, 2 deleted by
-- another user, 4 deleted copy, 5 deleted marker, 10/11 proposals), T (0 active), TNo, EDT (server entry
-- time), CDT (creation time, a default), PhId (the branch that entered the row) and SlNo (row order).

CREATE TABLE Company (
    CompanyId varchar(50) NOT NULL PRIMARY KEY,
    CompanyName nvarchar(200) NULL,
    ActivePhid varchar(20) NULL,
    SoftwareId varchar(50) NULL,
    AisCustomerId varchar(50) NULL,
    Pcode nvarchar(200) NULL,
    UserLmt int NULL,
    AuthorisedPC nvarchar(max) NULL,
    SupportTeamId varchar(50) NULL,
    MajorVer varchar(20) NULL,
    ScriptVer varchar(20) NULL,
    VersionDt datetime NULL,
    OldVersionDt datetime NULL,
    LastLogDt datetime NULL,
    sendTno varchar(30) NULL,
    LastSendTNo varchar(30) NULL,
    AddLockDt datetime NULL,
    EditLockDt datetime NULL,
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

-- One row per table that takes generated ids; LastNo is the last number given.
CREATE TABLE Control (
    ControlID varchar(50) NOT NULL PRIMARY KEY,
    TableName varchar(100) NOT NULL,
    tblPrefix varchar(20) NULL,
    ImpCode varchar(50) NULL,
    LastNo bigint NOT NULL DEFAULT 0,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    CDT datetime NULL DEFAULT GETDATE()
)
GO

CREATE TABLE LocSec (
    LocSecId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
    MailName nvarchar(200) NULL,
    ShortName nvarchar(50) NULL,
    BrPfix varchar(20) NULL,
    LocId varchar(50) NULL,
    AcActId varchar(50) NULL,
    locKindId varchar(50) NULL,
    villageId varchar(50) NULL,
    IsLoc int NULL DEFAULT 0,
    IsSec int NULL DEFAULT 0,
    IsHO int NULL DEFAULT 0,
    IsCore int NULL DEFAULT 0,
    isCorpOff int NULL DEFAULT 0,
    IsExtention int NULL DEFAULT 0,
    IsOnline int NULL DEFAULT 0,
    ChkSumID varchar(50) NULL,
    YearStartDt datetime NULL,
    YearEndDt datetime NULL,
    BookBeginDT datetime NULL,
    DayBeginDt datetime NULL,
    DayEndDt datetime NULL,
    LastEdt datetime NULL,
    DoorNo nvarchar(100) NULL,
    Add1 nvarchar(200) NULL,
    Add2 nvarchar(200) NULL,
    Add3 nvarchar(200) NULL,
    Post nvarchar(200) NULL,
    Pincode varchar(20) NULL,
    PhoneCode varchar(10) NULL,
    PhoneNo varchar(30) NULL,
    MobileNo varchar(30) NULL,
    Email nvarchar(200) NULL,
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

-- The description of the last change of a master, one row per fact row.
CREATE TABLE LogMast (
    LogMastId varchar(50) NOT NULL PRIMARY KEY,
    FactTableId varchar(50) NULL,
    FactTblName varchar(100) NULL,
    LogDesc nvarchar(500) NULL,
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

CREATE TABLE AppUser (
    AppUserID varchar(50) NOT NULL PRIMARY KEY,
    AppUserName nvarchar(100) NULL,
    fullname nvarchar(200) NULL,
    PassWord nvarchar(200) NULL,
    SecurePwd nvarchar(200) NULL,
    HomeLocId varchar(50) NULL,
    HOmeSecId varchar(50) NULL,
    RuleSetID varchar(50) NULL,
    PartyMastId varchar(50) NULL,
    IsAllLoc int NULL DEFAULT 0,
    IsAllSec int NULL DEFAULT 0,
    IsOnlyView int NULL DEFAULT 0,
    IsSelectedEntry int NULL DEFAULT 0,
    IsSelectedView int NULL DEFAULT 0,
    IsInActive int NULL DEFAULT 0,
    LastLogDt datetime NULL,
    LastLogSystem nvarchar(200) NULL,
    PwdExpDt datetime NULL,
    PwdExpDays int NULL,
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

CREATE TABLE ConfigMast (
    ConfigMastID varchar(50) NOT NULL PRIMARY KEY,
    ConfigName nvarchar(200) NULL,
    ConfigNo int NULL,
    ConfigCategoryId varchar(50) NULL,
    ConfigKind varchar(50) NULL,
    ConfigType varchar(50) NULL,
    Type int NULL,
    ValueType varchar(10) NULL,
    NumValue decimal(18, 4) NULL,
    CharValue nvarchar(500) NULL,
    CharSubValue nvarchar(500) NULL,
    DtValue datetime NULL,
    AnyValue nvarchar(max) NULL,
    ErrorMessage nvarchar(500) NULL,
    Remark nvarchar(500) NULL,
    ParentId varchar(50) NULL,
    RuleSetID varchar(50) NULL,
    Inbuilt int NULL DEFAULT 0,
    IsRisk int NULL DEFAULT 0,
    SoftwareIdList varchar(500) NULL,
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

CREATE TABLE ConfigSub (
    ConfigSubId varchar(50) NOT NULL PRIMARY KEY,
    ConfigMastID varchar(50) NULL,
    ConfigCode varchar(50) NULL,
    AnyValue nvarchar(max) NULL,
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

CREATE TABLE UserConfig (
    UserConfigId varchar(50) NOT NULL PRIMARY KEY,
    ConfigMastID varchar(50) NULL,
    AppUserID varchar(50) NULL,
    RuleSetID varchar(50) NULL,
    RolemastID varchar(50) NULL,
    AcActId varchar(50) NULL,
    AcMastId varchar(50) NULL,
    AcSuperId varchar(50) NULL,
    ConfigLocId varchar(50) NULL,
    ConfigSecId varchar(50) NULL,
    ConfigKindFieldName varchar(100) NULL,
    ConfigKindFieldValue varchar(100) NULL,
    ConfigDt datetime NULL,
    ValueType varchar(10) NULL,
    NumValue decimal(18, 4) NULL,
    CharValue nvarchar(500) NULL,
    CharSubValue nvarchar(500) NULL,
    DtValue datetime NULL,
    AnyValue nvarchar(max) NULL,
    ParentId varchar(50) NULL,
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

CREATE TABLE FinPeriod (
    FinPeriodId varchar(50) NOT NULL PRIMARY KEY,
    LocId varchar(50) NULL,
    YearStartDt datetime NULL,
    YearEndDt datetime NULL,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    TNo varchar(30) NULL,
    EDT datetime NULL,
    CDT datetime NULL DEFAULT GETDATE(),
    PhId varchar(20) NULL
)
GO

-- Rows that an account-level lock takes (TranDB.lockAcmast).
CREATE TABLE AcLock (
    AcLockId varchar(50) NOT NULL PRIMARY KEY,
    AcLockUId varchar(50) NULL
)
GO

-- Branch to head-office queue: each post in a branch adds the posted DataSet as XML bytes.
CREATE TABLE DataForHO (
    DataForHoId varchar(50) NOT NULL PRIMARY KEY,
    SeqNo bigint NULL,
    FactTable varchar(100) NULL,
    FactTableId varchar(50) NULL,
    FactCode varchar(50) NULL,
    FactEdt datetime NULL,
    IsNewData int NULL,
    IsSync int NOT NULL DEFAULT 0,
    ByteData varbinary(max) NULL,
    LocId varchar(50) NULL,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    TNo varchar(30) NULL,
    EDT datetime NULL,
    CDT datetime NULL DEFAULT GETDATE(),
    PhId varchar(20) NULL
)
GO

CREATE TABLE SyncMast (
    SyncMastId varchar(50) NOT NULL PRIMARY KEY,
    LocId varchar(50) NULL,
    fDt datetime NULL,
    TDt datetime NULL,
    LastBackupDt datetime NULL,
    IsViaVPN int NULL DEFAULT 0,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    EDT datetime NULL
)
GO

-- The server's time, stamped as EDT on every posted row.
CREATE PROCEDURE GetEntryDT
AS
BEGIN
    SELECT GETDATE()
END
GO

-- Serialises posts: the update holds the Control row until the caller's transaction ends.
CREATE PROCEDURE LockTran
AS
BEGIN
    UPDATE Control SET LastNo = LastNo WHERE ControlID = 'LOCKTRAN'
END
GO

-- The next number of the named table's Control row; the row is made on first use.
CREATE PROCEDURE GetNextControlNo @tblName varchar(100), @no bigint OUTPUT, @prefix varchar(20) OUTPUT
AS
BEGIN
    IF NOT EXISTS (SELECT ControlID FROM Control WHERE ControlID = @tblName)
        INSERT INTO Control (ControlID, TableName, tblPrefix, LastNo) VALUES (@tblName, @tblName, UPPER(LEFT(@tblName, 4)), 0)
    UPDATE Control SET LastNo = LastNo + 1 WHERE ControlID = @tblName
    SELECT @no = LastNo, @prefix = ISNULL(tblPrefix, '') FROM Control WHERE ControlID = @tblName
END
GO

-- A new primary key for the table: its prefix and a ten-digit number.
CREATE PROCEDURE GetNewPrimaryID @tblName varchar(100), @returnId varchar(100) OUTPUT
AS
BEGIN
    DECLARE @no bigint, @prefix varchar(20)
    EXEC GetNextControlNo @tblName, @no OUTPUT, @prefix OUTPUT
    SET @returnId = @prefix + RIGHT('0000000000' + CAST(@no AS varchar(20)), 10)
END
GO

-- A short primary key for the table: its prefix and the plain number.
CREATE PROCEDURE GetNewPrimaryIDSmall @tblName varchar(100), @returnId varchar(100) OUTPUT
AS
BEGIN
    DECLARE @no bigint, @prefix varchar(20)
    EXEC GetNextControlNo @tblName, @no OUTPUT, @prefix OUTPUT
    SET @returnId = @prefix + CAST(@no AS varchar(20))
END
GO

-- The next sequence number of a queue table (DataForHO, DataPForHO, DataForBR).
CREATE PROCEDURE GetNewSequenceID @tblName varchar(100), @returnId varchar(100) OUTPUT
AS
BEGIN
    DECLARE @no bigint, @prefix varchar(20)
    EXEC GetNextControlNo @tblName, @no OUTPUT, @prefix OUTPUT
    SET @returnId = CAST(@no AS varchar(20))
END
GO

-- The next transaction number, twelve digits so that numbers sort as text.
CREATE PROCEDURE GetTranNo @newnoC varchar(100) OUTPUT
AS
BEGIN
    DECLARE @no bigint, @prefix varchar(20)
    EXEC GetNextControlNo 'TNO', @no OUTPUT, @prefix OUTPUT
    SET @newnoC = RIGHT('000000000000' + CAST(@no AS varchar(20)), 12)
END
GO

-- Makes a Control row for every table that has none yet.
CREATE PROCEDURE RecreateControl
AS
BEGIN
    INSERT INTO Control (ControlID, TableName, tblPrefix, LastNo)
    SELECT name, name, UPPER(LEFT(name, 4)), 0 FROM sysobjects
    WHERE xtype = 'U' AND name NOT IN (SELECT ControlID FROM Control)
END
GO
