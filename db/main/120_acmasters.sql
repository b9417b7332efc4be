-- The smaller accounting masters: banks and their branches, deposits, voucher elements and their accounts,
-- report account links, narrations, charge templates, period and amount slabs, tax acts (with HSN codes),
-- TDS natures, TDS party classes, tax sections and the daily cash-denomination register.

-- Banks and bank branches.
CREATE TABLE OrgMast (
    OrgMastId varchar(50) NOT NULL PRIMARY KEY,
    OrgName nvarchar(200) NULL,
    OrgCode varchar(20) NULL,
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

CREATE TABLE OrgBrMast (
    OrgBrMastId varchar(50) NOT NULL PRIMARY KEY,
    OrgMastId varchar(50) NULL,
    BrName nvarchar(200) NULL,
    BrCode varchar(20) NULL,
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

-- The deposit of a deposit sub-account: amount, date and whether interest is added to the principal.
CREATE TABLE Deposit (
    DepositId varchar(110) NOT NULL PRIMARY KEY,
    AcMastId varchar(100) NULL,
    Dt datetime NULL,
    DpAmt decimal(18, 2) NULL DEFAULT 0,
    IntToPr int NULL DEFAULT 0,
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

CREATE VIEW DepoSitView
AS
SELECT AcMastId, Dt, DpAmt, IntToPr
FROM Deposit
WHERE R = 0
GO

-- Voucher elements (charges, taxes, discounts) and the account each one posts to: per account, per
-- activity or per primary group (VoAcMastId), or excluded for an account (IsExclude).
CREATE TABLE Element (
    ElementId varchar(50) NOT NULL PRIMARY KEY,
    ElementName nvarchar(200) NULL,
    ElementType int NULL DEFAULT 0,
    ElementOrd int NULL DEFAULT 0,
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

CREATE TABLE ElementAc (
    ElementAcId varchar(50) NOT NULL PRIMARY KEY,
    ElementId varchar(50) NULL,
    AcMastId varchar(100) NULL,
    AcActId varchar(50) NULL,
    AcSuperId varchar(100) NULL,
    VoAcMastId varchar(100) NULL,
    IsExclude int NULL DEFAULT 0,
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

-- 1 when the element is excluded for the account.
CREATE FUNCTION getIsElementexclude (@AcMastId varchar(100), @ElementId varchar(50))
RETURNS int
AS
BEGIN
    DECLARE @exclude int
    SELECT @exclude = MAX(IsExclude) FROM ElementAc WHERE AcMastId = @AcMastId AND ElementId = @ElementId AND R = 0 AND T = 0
    RETURN ISNULL(@exclude, 0)
END
GO

-- How a report shows an account (AcMastId): display lines, each gathering heads (RepAcLinkDet.AcHeadId).
CREATE TABLE RepAcLink (
    RepAcLinkId varchar(50) NOT NULL PRIMARY KEY,
    AcMastId varchar(100) NULL,
    DispName nvarchar(200) NULL,
    DispNameK nvarchar(200) NULL,
    PrintOrder int NULL DEFAULT 0,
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

CREATE TABLE RepAcLinkDet (
    RepAcLinkDetId varchar(50) NOT NULL PRIMARY KEY,
    RepAcLinkId varchar(50) NULL,
    AcMastId varchar(100) NULL,
    AcHeadId varchar(100) NULL,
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

-- Standard narrations of a voucher type ('#ALL' for every type).
CREATE TABLE NarrationMast (
    NarrationMastId varchar(50) NOT NULL PRIMARY KEY,
    NarrationU nvarchar(500) NULL,
    VcTypeId varchar(50) NULL,
    UN nvarchar(100) NULL,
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

-- Charge templates: lines of a percentage, an amount or a slab, each posting to an account.
CREATE TABLE CalcTmpM (
    CalcTmpMId varchar(50) NOT NULL PRIMARY KEY,
    Dt datetime NULL,
    TmpName nvarchar(200) NULL,
    UN nvarchar(100) NULL,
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

CREATE TABLE CalcTmpD (
    CalcTmpDId varchar(50) NOT NULL PRIMARY KEY,
    CalcTmpMId varchar(50) NULL,
    CalcType int NULL DEFAULT 0,
    PrcntRate decimal(18, 4) NULL DEFAULT 0,
    Amount decimal(18, 2) NULL DEFAULT 0,
    AmountType int NULL DEFAULT 0,
    PrdSlabTrId varchar(50) NULL,
    AcMastId varchar(100) NULL,
    PrintOrder int NULL DEFAULT 0,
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

-- Slab tables from Dt on: period slabs (FPrd..TPrd, counted in IntwlPrdtype units: D days, M months,
-- Y years) and amount slabs (FAmt..TAmt; TAmt 0 for no upper limit), each with its rate.
CREATE TABLE PrdSlabTr (
    PrdSlabTrId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
    Dt datetime NULL,
    PrdSlabTypeId varchar(50) NULL,
    GQOperatorID varchar(50) NULL,
    FLimit decimal(18, 2) NULL DEFAULT 0,
    TLimit decimal(18, 2) NULL DEFAULT 0,
    IntwlPrd int NULL DEFAULT 0,
    IntwlPrdtype varchar(5) NULL,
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

CREATE TABLE PrdSlabTrDet (
    PrdSlabTrDetId varchar(50) NOT NULL PRIMARY KEY,
    PrdSlabTrId varchar(50) NULL,
    Name nvarchar(200) NULL,
    FPrd int NULL DEFAULT 0,
    TPrd int NULL DEFAULT 0,
    FAmt decimal(18, 2) NULL DEFAULT 0,
    TAmt decimal(18, 2) NULL DEFAULT 0,
    Rate decimal(18, 4) NULL DEFAULT 0,
    PrdSlSubType varchar(50) NULL,
    Provision1 decimal(18, 4) NULL DEFAULT 0,
    Provision2 decimal(18, 4) NULL DEFAULT 0,
    PrintOrder int NULL DEFAULT 0,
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

-- The period slabs that the period from @fdt to @Tdt falls in.
CREATE PROCEDURE GetPrdSlabTrDet @prdslabtrid varchar(50), @fdt datetime, @Tdt datetime
AS
BEGIN
    DECLARE @type varchar(5), @prd int
    SELECT @type = ISNULL(IntwlPrdtype, 'D') FROM PrdSlabTr WHERE PrdSlabTrId = @prdslabtrid
    SET @prd = CASE @type WHEN 'M' THEN DATEDIFF(m, @fdt, @Tdt) WHEN 'Y' THEN DATEDIFF(yy, @fdt, @Tdt) ELSE DATEDIFF(d, @fdt, @Tdt) END
    SELECT PrdSlabTrDetId, PrdSlabTrId, Name, FPrd, TPrd, Rate, PrdSlSubType, Provision1, Provision2, PrintOrder
    FROM PrdSlabTrDet
    WHERE PrdSlabTrId = @prdslabtrid AND R = 0 AND T = 0 AND FPrd <= @prd AND (TPrd >= @prd OR ISNULL(TPrd, 0) = 0)
    ORDER BY PrintOrder
END
GO

-- The amount slabs that @Amt falls in.
CREATE PROCEDURE GetAmtSlabTrDet @prdslabtrid varchar(50), @Amt decimal(18, 2)
AS
BEGIN
    SELECT PrdSlabTrDetId, PrdSlabTrId, Name, FAmt, TAmt, Rate, PrdSlSubType, Provision1, Provision2, PrintOrder
    FROM PrdSlabTrDet
    WHERE PrdSlabTrId = @prdslabtrid AND R = 0 AND T = 0 AND FAmt <= @Amt AND (TAmt >= @Amt OR ISNULL(TAmt, 0) = 0)
    ORDER BY PrintOrder
END
GO

-- Tax acts; goods (GS = 'G') carry their HSN code in TaxCode, services their SAC code.
CREATE TABLE TaxAct (
    TaxActId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
    TaxCode varchar(20) NULL,
    GS varchar(1) NULL,
    Remarks nvarchar(500) NULL,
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

-- TDS natures of payment, TDS party classes and tax sections; Type 2 marks the rows that can be chosen
-- (Type 1 rows group them).
CREATE TABLE TDSNature (
    TDSNatureId varchar(50) NOT NULL PRIMARY KEY,
    TDSNname nvarchar(200) NULL,
    TDSNEntityId varchar(50) NULL,
    Type int NULL DEFAULT 2,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    TNo varchar(30) NULL,
    EDT datetime NULL,
    CDT datetime NULL DEFAULT GETDATE(),
    PhId varchar(20) NULL
)
GO

CREATE TABLE TDSPartyClass (
    TDSPartyClassId varchar(50) NOT NULL PRIMARY KEY,
    ClassName nvarchar(200) NULL,
    TDSPartyTypeCode varchar(10) NULL,
    Type int NULL DEFAULT 2,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    TNo varchar(30) NULL,
    EDT datetime NULL,
    CDT datetime NULL DEFAULT GETDATE(),
    PhId varchar(20) NULL
)
GO

CREATE TABLE TaxSection (
    TaxSectionId varchar(50) NOT NULL PRIMARY KEY,
    SectionName nvarchar(200) NULL,
    Type int NULL DEFAULT 2,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    TNo varchar(30) NULL,
    EDT datetime NULL,
    CDT datetime NULL DEFAULT GETDATE(),
    PhId varchar(20) NULL
)
GO

-- The tax deducted at source on a voucher line, by sub-account and party (PriPartyMastId: the primary holder).
CREATE TABLE VoTDS (
    VoTDSId varchar(50) NOT NULL PRIMARY KEY,
    BillMastId varchar(100) NULL,
    VoucherId varchar(100) NULL,
    AcMastId varchar(100) NULL,
    AcSubId varchar(100) NULL,
    PartyMastId varchar(100) NULL,
    PriPartyMastId varchar(100) NULL,
    TDSNatureId varchar(50) NULL,
    TaxSectionId varchar(50) NULL,
    Dt datetime NULL,
    TdsDr decimal(18, 2) NULL DEFAULT 0,
    TdsCr decimal(18, 2) NULL DEFAULT 0,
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

-- One cash-denomination register per location and day: opening and closing cash, as booked and as counted.
CREATE TABLE Denomi (
    DenomiId varchar(50) NOT NULL PRIMARY KEY,
    Dt datetime NULL,
    OpCash decimal(18, 2) NULL DEFAULT 0,
    OpDenomiCash decimal(18, 2) NULL DEFAULT 0,
    ClCash decimal(18, 2) NULL DEFAULT 0,
    ClDenomiCash decimal(18, 2) NULL DEFAULT 0,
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

-- The live sub-accounts under @AcParentId whose number is the typed text, with or without the branch
-- prefix @loc, or whose short number is the typed text.
CREATE PROCEDURE GetAcsubidByTypedText @TypedText nvarchar(100), @NoMaskid varchar(50), @loc varchar(20), @AcParentId varchar(100)
AS
BEGIN
    SELECT AcMastId, Account, Name, ShortAc, LocId, IsClosed, T
    FROM AcSub
    WHERE AcParentId = @AcParentId AND R = 0
        AND (Account = @TypedText OR Account = ISNULL(@loc, '') + @TypedText OR ShortAc = @TypedText)
    ORDER BY Account
END
GO
