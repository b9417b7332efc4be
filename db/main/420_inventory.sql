-- Items and stock: item masters and their classifications, units and VAT classes, batches,
-- stock levels, and the stock movement that bills post (ItRefMast/ItRefDet). The real database keeps the
-- Trig_* tables by trigger; here they and the other stock summaries are views over the movement rows.

CREATE TABLE Unit (
    UnitId varchar(50) NOT NULL PRIMARY KEY,
    UnitName nvarchar(100) NULL,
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

-- Pipe classifications: product (with how its stock is counted: N numbers, P pieces of PipeMtr metres,
-- T tonnes), dimension, size, gauge and make. Type 1 is a group, 2 a leaf.
CREATE TABLE PipeProduct (
    PipeProductId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
    Code varchar(50) NULL,
    StockCount varchar(5) NULL,
    Mcolumn nvarchar(50) NULL,
    Tcolumn nvarchar(50) NULL,
    Type int NULL DEFAULT 2,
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

CREATE TABLE PipeDim (
    PipeDimId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
    Code varchar(50) NULL,
    Type int NULL DEFAULT 2,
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

CREATE TABLE PipeSize (
    PipeSizeId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
    Code varchar(50) NULL,
    SizePara decimal(18, 3) NULL,
    PipeDimId varchar(50) NULL,
    Type int NULL DEFAULT 2,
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

CREATE TABLE PipeGauge (
    PipeGaugeId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
    Code varchar(50) NULL,
    GaugePara decimal(18, 3) NULL,
    Type int NULL DEFAULT 2,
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

CREATE TABLE MakeMast (
    MakeMastId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
    Code varchar(50) NULL,
    Type int NULL DEFAULT 2,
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

CREATE TABLE ItVatGrp (
    ItVatGrpId varchar(50) NOT NULL PRIMARY KEY,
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

-- VAT classes: Type 2 heads, 3 classes under a head (VATparentid).
CREATE TABLE VatClass (
    VatClassId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
    Type int NULL,
    VatParentId varchar(50) NULL,
    VatType varchar(20) NULL,
    TaxGroup varchar(50) NULL,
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

-- A tax rate with the VAT classes that its sales and its purchases go to.
CREATE TABLE VatITclass (
    VatItClassId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
    TaxRate float NULL,
    SaleClassId varchar(50) NULL,
    PurchaseClassId varchar(50) NULL,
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

-- Items: Type 1 an item group, 2 a stock item (a service item is a Type 2 item without stock lines).
CREATE TABLE ItMast (
    ItMastId varchar(50) NOT NULL PRIMARY KEY,
    CitCode varchar(50) NULL,
    ItName nvarchar(200) NULL,
    ItNameK nvarchar(200) NULL,
    ItAliasName nvarchar(200) NULL,
    Pname nvarchar(200) NULL,
    ItParentId varchar(50) NULL,
    Type int NOT NULL DEFAULT 2,
    UnitId varchar(50) NULL,
    BasicUnitId varchar(50) NULL,
    ConvQty decimal(18, 3) NULL DEFAULT 1,
    HasMultiUnit int NOT NULL DEFAULT 0,
    HasItSub int NOT NULL DEFAULT 0,
    IsBatch int NOT NULL DEFAULT 0,
    ItVatGrpId varchar(50) NULL,
    TaxActId varchar(50) NULL,
    PriceListId varchar(50) NULL,
    PurchRate decimal(18, 2) NULL DEFAULT 0,
    SaleRate decimal(18, 2) NULL DEFAULT 0,
    PipeProductId varchar(50) NULL,
    PipeDimId varchar(50) NULL,
    PipeSizeId varchar(50) NULL,
    PipeGaugeId varchar(50) NULL,
    MakeMastId varchar(50) NULL,
    PipeMtr decimal(18, 3) NULL DEFAULT 0,
    PipeKg decimal(18, 3) NULL DEFAULT 0,
    PipeTon decimal(18, 6) NULL DEFAULT 0,
    PipeTonPerMtr decimal(18, 6) NULL DEFAULT 0,
    Un nvarchar(100) NULL,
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

-- The other units an item is dealt in (HasMultiUnit = 1).
CREATE TABLE ItUnit (
    ItUnitId varchar(50) NOT NULL PRIMARY KEY,
    ItMastId varchar(50) NULL,
    UnitId varchar(50) NULL,
    ConvQty decimal(18, 3) NULL DEFAULT 1,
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

-- An item with its group, unit and pipe classification.
CREATE VIEW ItAll
AS
SELECT ItMast.ItMastId, ItMast.CitCode, ItMast.ItName, ItMast.ItNameK, ISNULL(ItMast.ItAliasName, ItMast.ItName) AS ItAliasName,
    ItMast.Pname, ItMast.ItParentId, ItGrp.ItName AS ItGrpName, ItMast.Type, ItMast.UnitId, Unit.UnitName,
    ItMast.BasicUnitId, BasicUnit.UnitName AS BasicUnitName, ItMast.ConvQty, ItMast.HasMultiUnit, ItMast.HasItSub, ItMast.IsBatch,
    ItMast.ItVatGrpId, ItMast.TaxActId, ItMast.PriceListId, ItMast.PurchRate, ItMast.SaleRate,
    ItMast.PipeProductId, PipeProduct.Name AS ProductName, PipeProduct.ParentId AS PipeProductParentId,
    ISNULL(PipeProduct.StockCount, 'N') AS StockCount, PipeProduct.Mcolumn, PipeProduct.Tcolumn,
    ItMast.PipeDimId, PipeDim.Name AS DimName, PipeDim.ParentId AS PipeDimParentId,
    ItMast.PipeSizeId, PipeSize.Name AS SizeName, PipeSize.ParentId AS PipeSizeParentId,
    ItMast.PipeGaugeId, PipeGauge.Name AS GaugeName, PipeGauge.ParentId AS PipeGaugeParentId,
    ItMast.MakeMastId, MakeMast.Name AS MakeName, MakeMast.ParentId AS MakeParentId,
    ISNULL(ItMast.PipeMtr, 0) AS PipeMtr, ISNULL(ItMast.PipeKg, 0) AS PipeKg, ISNULL(ItMast.PipeTon, 0) AS PipeTon,
    ISNULL(ItMast.PipeTonPerMtr, 0) AS PipeTonPerMtr,
    ItMast.Un, ItMast.LocId, ItMast.R, ItMast.T, ItMast.TNo, ItMast.EDT
FROM ItMast
LEFT OUTER JOIN ItMast ItGrp ON ItMast.ItParentId = ItGrp.ItMastId
LEFT OUTER JOIN Unit ON ItMast.UnitId = Unit.UnitId
LEFT OUTER JOIN Unit BasicUnit ON ItMast.BasicUnitId = BasicUnit.UnitId
LEFT OUTER JOIN PipeProduct ON ItMast.PipeProductId = PipeProduct.PipeProductId
LEFT OUTER JOIN PipeDim ON ItMast.PipeDimId = PipeDim.PipeDimId
LEFT OUTER JOIN PipeSize ON ItMast.PipeSizeId = PipeSize.PipeSizeId
LEFT OUTER JOIN PipeGauge ON ItMast.PipeGaugeId = PipeGauge.PipeGaugeId
LEFT OUTER JOIN MakeMast ON ItMast.MakeMastId = MakeMast.MakeMastId
GO

-- Consumable items, kept apart from the stock items.
CREATE TABLE ConsItem (
    ConsItemID varchar(50) NOT NULL PRIMARY KEY,
    CitCode varchar(50) NULL,
    ItName nvarchar(200) NULL,
    ItParentId varchar(50) NULL,
    Type int NOT NULL DEFAULT 2,
    UnitId varchar(50) NULL,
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

-- Batches of an item.
CREATE TABLE ItSub (
    ItSubId varchar(50) NOT NULL PRIMARY KEY,
    ItMastId varchar(50) NULL,
    BatchNo varchar(50) NULL,
    ManufactDt datetime NULL,
    ExpDt datetime NULL,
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

-- The page of an item in each location's stock register.
CREATE TABLE ItMastLoc (
    ItMastLocId varchar(50) NOT NULL PRIMARY KEY,
    ItMastId varchar(50) NULL,
    PgLocId varchar(50) NULL,
    PgNo varchar(20) NULL,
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

CREATE TABLE Rack (
    RackId varchar(50) NOT NULL PRIMARY KEY,
    RackName nvarchar(100) NULL,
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

CREATE TABLE StockBook (
    StockBookId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(100) NULL,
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

-- Goods notes (receipts and deliveries of goods before or without a bill).
CREATE TABLE GoodsMast (
    GoodsMastId varchar(50) NOT NULL PRIMARY KEY,
    BillNo varchar(50) NULL,
    Pfix varchar(20) NULL,
    Vcno int NULL,
    Sfix varchar(20) NULL,
    NoMastId varchar(50) NULL,
    Dt datetime NULL,
    VcTypeId varchar(50) NULL,
    VcTypeSubId varchar(50) NULL,
    AcMastId varchar(50) NULL,
    AcHeadId varchar(50) NULL,
    AcSubId varchar(50) NULL,
    RefNo varchar(50) NULL,
    Remark nvarchar(500) NULL,
    TotAmt decimal(18, 2) NULL DEFAULT 0,
    SecId varchar(50) NULL,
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

-- A lot of an item taken into stock (by a purchase bill or goods note): its track number, barcode and rates.
CREATE TABLE ItRefMast (
    ItRefMastId varchar(50) NOT NULL PRIMARY KEY,
    ItMastId varchar(50) NULL,
    BillmastId varchar(50) NULL,
    GoodsMastId varchar(50) NULL,
    TrackNo varchar(50) NULL,
    Barcode varchar(50) NULL,
    Dt datetime NULL,
    ExpDt datetime NULL,
    PurchRate decimal(18, 2) NULL DEFAULT 0,
    SaleRate decimal(18, 2) NULL DEFAULT 0,
    VcTypeId varchar(50) NULL,
    AcMastId varchar(50) NULL,
    AcSubId varchar(50) NULL,
    PartyBillNo varchar(50) NULL,
    StockBookId varchar(50) NULL,
    SecId varchar(50) NULL,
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

-- The stock movement of a lot: PurchQty/SalesQty as accounted, PhyPurchQty/PhySalesQty as physically
-- moved; ItRefBaseId is the lot the quantity belongs to; WorkId #T is own trading stock, others job work.
CREATE TABLE ItRefDet (
    ItRefDetId varchar(50) NOT NULL PRIMARY KEY,
    ItRefMastId varchar(50) NULL,
    ItRefBaseId varchar(50) NULL,
    ItMastId varchar(50) NULL,
    BillmastId varchar(50) NULL,
    GoodsMastId varchar(50) NULL,
    MandiMastId varchar(50) NULL,
    VoucherId varchar(50) NULL,
    Dt datetime NULL,
    VcTypeId varchar(50) NULL,
    VcTypeSubId varchar(50) NULL,
    AcMastId varchar(50) NULL,
    AcSubId varchar(50) NULL,
    ItAcMastId varchar(50) NULL,
    Qty decimal(18, 3) NULL DEFAULT 0,
    MQty decimal(18, 3) NULL DEFAULT 0,
    TQty decimal(18, 3) NULL DEFAULT 0,
    PurchQty decimal(18, 3) NULL DEFAULT 0,
    SalesQty decimal(18, 3) NULL DEFAULT 0,
    MPurchQty decimal(18, 3) NULL DEFAULT 0,
    MSalesQty decimal(18, 3) NULL DEFAULT 0,
    TPurchQty decimal(18, 3) NULL DEFAULT 0,
    TSalesQty decimal(18, 3) NULL DEFAULT 0,
    PhyPurchQty decimal(18, 3) NULL DEFAULT 0,
    PhySalesQty decimal(18, 3) NULL DEFAULT 0,
    Rate decimal(18, 2) NULL DEFAULT 0,
    Amount decimal(18, 2) NULL DEFAULT 0,
    Dr decimal(18, 2) NULL DEFAULT 0,
    Cr decimal(18, 2) NULL DEFAULT 0,
    RackId varchar(50) NULL,
    StockBookId varchar(50) NULL,
    WorkId varchar(50) NULL DEFAULT '#T',
    Flag int NULL DEFAULT 0,
    SecId varchar(50) NULL,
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

-- Minimum and maximum stock levels of items per location, from a date.
CREATE TABLE ItemLevelMast (
    ItemLevelMastId varchar(50) NOT NULL PRIMARY KEY,
    Dt datetime NULL,
    RefNo varchar(50) NULL,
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

CREATE TABLE ItemLevelDet (
    ItemLevelDetId varchar(50) NOT NULL PRIMARY KEY,
    ItemLevelMastId varchar(50) NULL,
    ItMastId varchar(50) NULL,
    Dt datetime NULL,
    MinQty decimal(18, 3) NULL DEFAULT 0,
    MinRatePer decimal(18, 2) NULL DEFAULT 0,
    MaxQty decimal(18, 3) NULL DEFAULT 0,
    MaxRatePer decimal(18, 2) NULL DEFAULT 0,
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

-- Manual closing-stock values per stock account (the latest entry up to a date counts).
CREATE TABLE StockTrDet (
    StockTrDetId varchar(50) NOT NULL PRIMARY KEY,
    AcMastId varchar(50) NULL,
    Dt datetime NULL,
    Dr decimal(18, 2) NULL DEFAULT 0,
    SecId varchar(50) NULL,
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

-- The rates of price lists, from a date.
CREATE TABLE PriceListDet (
    PriceListDetId varchar(50) NOT NULL PRIMARY KEY,
    PriceListId varchar(50) NULL,
    ItMastId varchar(50) NULL,
    Dt datetime NULL,
    Rate decimal(18, 2) NULL DEFAULT 0,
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

-- Locations that stock is kept at.
CREATE VIEW TranLoc
AS
SELECT LocSecId AS TranLocId, Name AS TranLocName, LocId, R, T
FROM LocSec
WHERE R = 0
GO

-- Accounted stock movement per item, location and day, from the bills' item lines.
CREATE VIEW BillSum
AS
SELECT ItMastId, LocId, Dt, T,
    SUM(PurchQty) AS PurchQty, SUM(SalesQty) AS SalesQty, SUM(MPurchQty) AS MPurchQty, SUM(MSalesQty) AS MSalesQty,
    SUM(TPurchQty) AS TPurchQty, SUM(TSalesQty) AS TSalesQty,
    SUM(PurchQty - SalesQty) AS BalQty, SUM(MPurchQty - MSalesQty) AS BalMqty, SUM(TPurchQty - TSalesQty) AS BalTqty
FROM BillDet
WHERE R = 0
GROUP BY ItMastId, LocId, Dt, T
GO

-- Stock of own trading (WorkId #T) per item, location, day, lot and rack.
CREATE VIEW ItRefSum
AS
SELECT ItRefDet.ItMastId, ItRefDet.LocId, ItRefDet.SecId, ItRefDet.Dt, ItRefDet.T, ItRefDet.ItRefBaseId, ItRefDet.RackId, Rack.RackName,
    SUM(ItRefDet.PurchQty) AS PurchQty, SUM(ItRefDet.SalesQty) AS SalesQty, SUM(ItRefDet.MPurchQty) AS MPurchQty,
    SUM(ItRefDet.MSalesQty) AS MSalesQty, SUM(ItRefDet.TPurchQty) AS TPurchQty, SUM(ItRefDet.TSalesQty) AS TSalesQty,
    SUM(ItRefDet.PurchQty - ItRefDet.SalesQty) AS BalQty, SUM(ItRefDet.MPurchQty - ItRefDet.MSalesQty) AS BalMqty,
    SUM(ItRefDet.TPurchQty - ItRefDet.TSalesQty) AS BalTqty
FROM ItRefDet
LEFT OUTER JOIN Rack ON ItRefDet.RackId = Rack.RackId
WHERE ItRefDet.R = 0 AND ISNULL(ItRefDet.WorkId, '#T') = '#T'
GROUP BY ItRefDet.ItMastId, ItRefDet.LocId, ItRefDet.SecId, ItRefDet.Dt, ItRefDet.T, ItRefDet.ItRefBaseId, ItRefDet.RackId, Rack.RackName
GO

-- Stock held for job work (WorkId other than #T).
CREATE VIEW ItRefJobSum
AS
SELECT ItRefDet.ItMastId, ItRefDet.LocId, ItRefDet.Dt, ItRefDet.T, ItRefDet.ItRefBaseId, ItRefDet.RackId, Rack.RackName,
    SUM(ItRefDet.PurchQty - ItRefDet.SalesQty) AS BalQty, SUM(ItRefDet.MPurchQty - ItRefDet.MSalesQty) AS BalMqty,
    SUM(ItRefDet.TPurchQty - ItRefDet.TSalesQty) AS BalTqty
FROM ItRefDet
LEFT OUTER JOIN Rack ON ItRefDet.RackId = Rack.RackId
WHERE ItRefDet.R = 0 AND ISNULL(ItRefDet.WorkId, '#T') <> '#T'
GROUP BY ItRefDet.ItMastId, ItRefDet.LocId, ItRefDet.Dt, ItRefDet.T, ItRefDet.ItRefBaseId, ItRefDet.RackId, Rack.RackName
GO

-- The current stock of each lot.
CREATE VIEW ItRefCurSum
AS
SELECT ItMastId, LocId, ItRefBaseId,
    SUM(PurchQty - SalesQty) AS BalQty, SUM(MPurchQty - MSalesQty) AS BalMqty, SUM(TPurchQty - TSalesQty) AS BalTqty
FROM ItRefDet
WHERE R = 0 AND T = 0 AND ISNULL(WorkId, '#T') = '#T'
GROUP BY ItMastId, LocId, ItRefBaseId
GO

-- Goods received or delivered on goods notes and not yet billed.
CREATE VIEW GoodsTrackSum
AS
SELECT ItMastId, LocId, SecId, Dt, T,
    SUM(PurchQty - SalesQty) AS StockQty, SUM(MPurchQty - MSalesQty) AS StockMqty, SUM(TPurchQty - TSalesQty) AS StockTqty
FROM ItRefDet
WHERE R = 0 AND GoodsMastId IS NOT NULL AND BillmastId IS NULL
GROUP BY ItMastId, LocId, SecId, Dt, T
GO

-- The physical stock of each item, lot and location now (kept by trigger in the real database).
CREATE VIEW Trig_CurItem
AS
SELECT ItMastId, ItRefMastId, LocId, SecId, SUM(PhyPurchQty - PhySalesQty) AS PhyBalQty
FROM ItRefDet
WHERE R = 0 AND T = 0
GROUP BY ItMastId, ItRefMastId, LocId, SecId
GO

-- The stock movement of each item per day, location, rack and stock book (kept by trigger in the real database).
CREATE VIEW Trig_DayItem
AS
SELECT ItMastId, LocId, SecId, Dt, RackId, StockBookId,
    SUM(PurchQty) AS PurchQty, SUM(SalesQty) AS SalesQty, SUM(PhyPurchQty) AS PhyPurchQty, SUM(PhySalesQty) AS PhySalesQty
FROM ItRefDet
WHERE R = 0 AND T = 0
GROUP BY ItMastId, LocId, SecId, Dt, RackId, StockBookId
GO

-- A lot with its age date (the day it came in).
CREATE VIEW ItRefMastAll
AS
SELECT ItRefMastId, ItMastId, TrackNo, Barcode, Dt, Dt AS AgeDt, ExpDt, PurchRate, SaleRate, AcMastId, AcSubId, LocId, R, T
FROM ItRefMast
WHERE R = 0
GO

-- The weighted average cost of what was bought of an item up to a date at a location and section
-- (section '' or '#ALL': all sections).
CREATE FUNCTION LandedItemRate (@ItMastId varchar(50), @Dt datetime, @LocId varchar(50), @SecId varchar(50))
RETURNS decimal(18, 2)
AS
BEGIN
    DECLARE @qty decimal(18, 3), @amt decimal(18, 2)
    SELECT @qty = SUM(PurchQty), @amt = SUM(Amount) FROM ItRefDet
    WHERE ItMastId = @ItMastId AND R = 0 AND T = 0 AND PurchQty > 0 AND Dt <= @Dt AND LocId = @LocId
        AND (ISNULL(@SecId, '') IN ('', '#ALL') OR SecId = @SecId)
    IF ISNULL(@qty, 0) = 0
        RETURN 0
    RETURN @amt / @qty
END
GO

-- The same for one lot.
CREATE FUNCTION LandedItemRefRate (@ItRefMastId varchar(50), @Dt datetime, @LocId varchar(50), @SecId varchar(50))
RETURNS decimal(18, 2)
AS
BEGIN
    DECLARE @qty decimal(18, 3), @amt decimal(18, 2)
    SELECT @qty = SUM(PurchQty), @amt = SUM(Amount) FROM ItRefDet
    WHERE ItRefMastId = @ItRefMastId AND R = 0 AND T = 0 AND PurchQty > 0 AND Dt <= @Dt AND LocId = @LocId
        AND (ISNULL(@SecId, '') IN ('', '#ALL') OR SecId = @SecId)
    IF ISNULL(@qty, 0) = 0
        RETURN 0
    RETURN @amt / @qty
END
GO

-- The rate of the last purchase of an item up to a date at a location (and section).
CREATE FUNCTION LastPurchaseRate (@ItMastId varchar(50), @Dt datetime, @LocId varchar(50), @SecId varchar(50))
RETURNS decimal(18, 2)
AS
BEGIN
    DECLARE @rate decimal(18, 2)
    SELECT TOP 1 @rate = Rate FROM ItRefDet
    WHERE ItMastId = @ItMastId AND R = 0 AND T = 0 AND PurchQty > 0 AND Dt <= @Dt AND LocId = @LocId
        AND (ISNULL(@SecId, '') IN ('', '#ALL') OR SecId = @SecId)
    ORDER BY Dt DESC, TNo DESC
    RETURN ISNULL(@rate, 0)
END
GO

-- The last purchase rate per unit counted (pieces, or per tonne for items counted in tonnes).
CREATE FUNCTION LastPurchRate (@ItMastId varchar(50), @Dt datetime, @LocId varchar(50), @StockCount varchar(5))
RETURNS decimal(18, 2)
AS
BEGIN
    DECLARE @rate decimal(18, 2)
    SELECT TOP 1 @rate = CASE WHEN @StockCount = 'T' AND TPurchQty <> 0 THEN Amount / (TPurchQty * 0.001) ELSE Rate END
    FROM ItRefDet
    WHERE ItMastId = @ItMastId AND R = 0 AND T = 0 AND PurchQty > 0 AND Dt <= @Dt AND LocId = @LocId
    ORDER BY Dt DESC, TNo DESC
    RETURN ISNULL(@rate, 0)
END
GO

-- The last purchase rate of the item, or of its lots when it is kept in batches.
CREATE FUNCTION LastPurchaseRateBothItemwiseandRefWise (@ItMastId varchar(50), @Dt datetime, @LocId varchar(50), @SecId varchar(50), @IsBatch int)
RETURNS decimal(18, 2)
AS
BEGIN
    DECLARE @rate decimal(18, 2)
    IF @IsBatch = 1
        SELECT TOP 1 @rate = ItRefMast.PurchRate FROM ItRefMast
        WHERE ItRefMast.ItMastId = @ItMastId AND ItRefMast.R = 0 AND ItRefMast.Dt <= @Dt AND ItRefMast.LocId = @LocId
        ORDER BY ItRefMast.Dt DESC, ItRefMast.TNo DESC
    ELSE
        SET @rate = dbo.LastPurchaseRate(@ItMastId, @Dt, @LocId, @SecId)
    RETURN ISNULL(@rate, 0)
END
GO

-- The rate of an item in a price list on a date (the latest rate from on or before it).
CREATE FUNCTION PriceListRate (@ItMastId varchar(50), @PriceListId varchar(50), @Dt datetime)
RETURNS decimal(18, 2)
AS
BEGIN
    DECLARE @rate decimal(18, 2)
    SELECT TOP 1 @rate = Rate FROM PriceListDet
    WHERE ItMastId = @ItMastId AND PriceListId = @PriceListId AND R = 0 AND T = 0 AND Dt <= @Dt
    ORDER BY Dt DESC
    RETURN @rate
END
GO

-- The actual cost of an item: the weighted average cost of its purchases at a location up to a date.
CREATE PROCEDURE RateByItMastid @itmastid varchar(50), @Dt datetime, @LocId varchar(50), @Rate float OUTPUT
AS
BEGIN
    SET @Rate = dbo.LandedItemRate(@itmastid, @Dt, @LocId, '')
END
GO

-- The cost of what a sales bill sold: each line's quantity at the item's actual cost on the bill's date.
CREATE PROCEDURE CostBySalesBillid @Cost float OUTPUT, @BillMastId varchar(50)
AS
BEGIN
    SELECT @Cost = ISNULL(SUM(BillDet.SalesQty * dbo.LandedItemRate(BillDet.ItMastId, BillDet.Dt, BillDet.LocId, '')), 0)
    FROM BillDet
    WHERE BillDet.BillmastId = @BillMastId AND BillDet.R = 0 AND BillDet.T = 0
END
GO

-- The series of item codes that ServiceItMastDB.post numbers new service items from (#ITCODE is named in the
-- code): automatic numbers IT1, IT2, ... for the whole company.
INSERT INTO NoMast (NoMastId, Name, Abrv, NoGenCode, BrPrefixType, R, T) VALUES ('#ITCODE', 'Item code', 'IT', 'N', 0, 0, 0)
GO
INSERT INTO NoConfig (NoConfigId, NoMastId, Dt, PrdTypeId, Pfix, Sfix, NoEntryType, ChkDupli, R, T)
VALUES ('#ITCODE1', '#ITCODE', '2000-01-01', '#NR', 'IT', '', 0, 0, 0, 0)
GO
