-- Generic masters: AllMast holds the masters of many entities (Entity; EntityId tells which) as a tree
-- (Type 1 group, 2 item; AllParentId its group) with AllList, the ancestry of each row (one row per ancestor).
-- Bill and voucher types are AllMast rows with their settings in BillTypeSet.

-- The kinds of generic master; EntityType tells which screen keeps them.
CREATE TABLE Entity (
    EntityId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
    EntityType int NULL DEFAULT 0,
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

-- Behaviours that a generic master can act with.
CREATE TABLE AllAct (
    AllActId varchar(50) NOT NULL PRIMARY KEY,
    EntityId varchar(50) NULL,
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

CREATE TABLE AllMast (
    AllMastId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
    NameK nvarchar(200) NULL,
    Pname nvarchar(200) NULL,
    PrintOrder int NULL DEFAULT 0,
    AllParentId varchar(50) NULL,
    AllSuperId varchar(50) NULL,
    AllActId varchar(50) NULL,
    AllGrpCode varchar(50) NULL,
    AllLinkId varchar(50) NULL,
    InheritId varchar(50) NULL,
    EntityId varchar(50) NULL,
    NoMastId varchar(50) NULL,
    Pfix varchar(20) NULL,
    SecId varchar(50) NULL,
    Type int NULL DEFAULT 2,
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

-- The ancestry of each AllMast row: the row's parent (SlNo 1), grandparent (SlNo 2), ...
CREATE TABLE AllList (
    AllListId varchar(50) NOT NULL PRIMARY KEY,
    AllParentId varchar(50) NULL,
    AllMastId varchar(50) NULL,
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

-- The settings of a bill / voucher type (an AllMast row).
CREATE TABLE BillTypeSet (
    BillTypeSetId varchar(50) NOT NULL PRIMARY KEY,
    AllMastId varchar(50) NULL,
    AcMastId varchar(50) NULL,
    AcSubId varchar(50) NULL,
    AcHeadId varchar(50) NULL,
    IsFixedParty int NULL DEFAULT 0,
    TradeId varchar(50) NULL,
    ToTradeId varchar(50) NULL,
    TradeHeadTypeId varchar(50) NULL,
    RoundHeadId varchar(50) NULL,
    RoundoffType int NULL DEFAULT 0,
    Cons2BillTypeId varchar(50) NULL,
    PriceListId varchar(50) NULL,
    GwnPriceLstId varchar(50) NULL,
    IsLineNar int NULL DEFAULT 0,
    IsSelectedRight int NULL DEFAULT 0,
    IsValidLicenece int NULL DEFAULT 0,
    LayoutType int NULL DEFAULT 0,
    LockAfterPrint int NULL DEFAULT 0,
    OverRide int NULL DEFAULT 0,
    SaveType int NULL DEFAULT 0,
    IsPrg int NULL DEFAULT 0,
    MethodName nvarchar(200) NULL,
    Amount decimal(18, 4) NULL,
    RepName nvarchar(200) NULL,
    RepTitle nvarchar(200) NULL,
    ReportWidth decimal(18, 4) NULL,
    ReportHight decimal(18, 4) NULL,
    LMargin decimal(18, 4) NULL,
    RMargin decimal(18, 4) NULL,
    TMargin decimal(18, 4) NULL,
    BMargin decimal(18, 4) NULL,
    RepName1 nvarchar(200) NULL,
    RepTitle1 nvarchar(200) NULL,
    ReportWidth1 decimal(18, 4) NULL,
    ReportHight1 decimal(18, 4) NULL,
    LMargin1 decimal(18, 4) NULL,
    RMargin1 decimal(18, 4) NULL,
    TMargin1 decimal(18, 4) NULL,
    BMargin1 decimal(18, 4) NULL,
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

-- Locations and sections ('#ALL' for any) that may use a bill type with IsSelectedRight = 1.
CREATE TABLE BillRight (
    BillRightId varchar(50) NOT NULL PRIMARY KEY,
    AllMastId varchar(50) NULL,
    BillLocId varchar(50) NULL,
    BillSecId varchar(50) NULL,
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

-- Fields that a bill type shows.
CREATE TABLE Billmeta (
    BillmetaId varchar(50) NOT NULL PRIMARY KEY,
    AllMastId varchar(50) NULL,
    FieldName nvarchar(200) NULL,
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

-- The trade and tax accounts of a bill type per tax rate.
CREATE TABLE Tradeconfig (
    TradeconfigId varchar(50) NOT NULL PRIMARY KEY,
    AllMastId varchar(50) NULL,
    TaxRate decimal(18, 4) NULL,
    TradeHeadId varchar(50) NULL,
    TradeSubId varchar(50) NULL,
    VatHeadId varchar(50) NULL,
    vatHead varchar(50) NULL,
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

-- The terms (charges, discounts) that a bill type adds.
CREATE TABLE TermMast (
    TermMastId varchar(50) NOT NULL PRIMARY KEY,
    AllMastId varchar(50) NULL,
    TermTypeId varchar(50) NULL,
    Percentage decimal(18, 4) NULL,
    Amount decimal(18, 4) NULL,
    AcMastId varchar(50) NULL,
    AcHeadId varchar(50) NULL,
    AcSubId varchar(50) NULL,
    VatClassId varchar(50) NULL,
    RoundoffType int NULL DEFAULT 0,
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

-- Document transaction types.
CREATE TABLE DocTrType (
    DocTrTypeId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
    Pfix varchar(20) NULL,
    NoMastId varchar(50) NULL,
    EntityId varchar(50) NULL,
    Type int NULL DEFAULT 2,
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

-- A bill / voucher type with its settings.
CREATE VIEW VoucherBillType
AS
SELECT AllMast.AllMastId AS VoucherBillTypeId, AllMast.Name, AllMast.NameK, AllMast.Pfix, AllMast.AllParentId, AllMast.NoMastId,
    AllMast.EntityId, BillTypeSet.SaveType, AllMast.R, AllMast.T
FROM AllMast
INNER JOIN BillTypeSet ON AllMast.AllMastId = BillTypeSet.AllMastId AND BillTypeSet.R = 0
WHERE AllMast.R = 0
GO

-- The groups that bill / voucher types are kept under.
CREATE VIEW VoucherBillTypeGrp
AS
SELECT AllMastId AS VoucherBillTypeId, AllGrpCode, Name, Pfix, EntityId, R, T
FROM AllMast
WHERE R = 0 AND Type = 1 AND AllMastId IN (SELECT AllParentId FROM VoucherBillType)
GO
