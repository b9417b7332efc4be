-- Vouchers and bills (VoucherDB), provisions (ProvTranDB), cancelled and deleted
-- transactions (CancelRuleDB) and bill-wise references (AcRefDB).
-- A document is one Billmast row with its accounting lines (Voucher), item lines (BillDet), its
-- narration and extra figures, its bill-wise references (AcRefMast/AcRefDet) and its stock movement
-- (ItRefMast/ItRefDet, 420_inventory.sql). T: 0 active, 1 cancelled, -1/-2 awaiting the cashier;
-- R: 0 live, 5 deleted marker, 10/11 posted in entry mode (awaiting authorisation).

CREATE TABLE Billmast (
    BillmastId varchar(50) NOT NULL PRIMARY KEY,
    BillNo varchar(50) NULL,
    Pfix varchar(20) NULL,
    Vcno int NULL,
    Sfix varchar(20) NULL,
    NoMastId varchar(50) NULL,
    NoEntryType int NULL DEFAULT 0,
    Dt datetime NULL,
    Tm varchar(20) NULL,
    VcTypeId varchar(50) NULL,
    VcTypeSubId varchar(50) NULL,
    VoFormType int NULL DEFAULT 0,
    AcMastId varchar(50) NULL,
    AcHeadId varchar(50) NULL,
    AcSubId varchar(50) NULL,
    RefNo varchar(50) NULL,
    TotDr decimal(18, 2) NULL DEFAULT 0,
    TotCr decimal(18, 2) NULL DEFAULT 0,
    FactTableId varchar(50) NULL,
    ProvTrMastId varchar(50) NULL,
    ShrinkType int NULL DEFAULT 0,
    SecId varchar(50) NULL,
    Un nvarchar(100) NULL,
    UcId varchar(50) NULL,
    Uc nvarchar(100) NULL,
    AID varchar(50) NULL,
    AP nvarchar(100) NULL,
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

-- Figures of a bill beyond its total (day the cash day began, interest, collector).
CREATE TABLE BillExtra (
    BillExtraId varchar(50) NOT NULL PRIMARY KEY,
    BillmastId varchar(50) NULL,
    DayBeginDt datetime NULL,
    TotInt decimal(18, 2) NULL DEFAULT 0,
    CollectorSubId varchar(50) NULL,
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

CREATE TABLE Narration (
    NarrationId varchar(50) NOT NULL PRIMARY KEY,
    BillmastId varchar(50) NULL,
    Narration nvarchar(1000) NULL,
    NarrationK nvarchar(1000) NULL,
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

-- The party's name and address as printed on a bill.
CREATE TABLE BillAdd (
    BillAddId varchar(50) NOT NULL PRIMARY KEY,
    BillmastId varchar(50) NULL,
    PartyBillNo varchar(50) NULL,
    PartyDt datetime NULL,
    Name nvarchar(200) NULL,
    Add1 nvarchar(200) NULL,
    Add2 nvarchar(200) NULL,
    Add3 nvarchar(200) NULL,
    Post nvarchar(200) NULL,
    PinCode varchar(20) NULL,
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

-- The accounting lines of a document: account, head and sub-account, debit or credit.
CREATE TABLE Voucher (
    VoucherId varchar(50) NOT NULL PRIMARY KEY,
    BillmastId varchar(50) NULL,
    Dt datetime NULL,
    VcTypeId varchar(50) NULL,
    VcTypeSubId varchar(50) NULL,
    AcMastId varchar(50) NULL,
    AcHeadId varchar(50) NULL,
    AcSubId varchar(50) NULL,
    DescAcMastId varchar(50) NULL,
    DescAcSubId varchar(50) NULL,
    PrefixId varchar(50) NULL,
    Dr decimal(18, 2) NULL DEFAULT 0,
    Cr decimal(18, 2) NULL DEFAULT 0,
    Remark nvarchar(500) NULL,
    CqLeafNo varchar(50) NULL,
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

-- The item lines of a bill. Purchases fill PurchQty, sales SalesQty; M and T are the second and third
-- units (metres and kilograms of pipes); Dr/Cr the line's value.
CREATE TABLE BillDet (
    BillDetId varchar(50) NOT NULL PRIMARY KEY,
    BillmastId varchar(50) NULL,
    VoucherId varchar(50) NULL,
    ItMastId varchar(50) NULL,
    Dt datetime NULL,
    VcTypeId varchar(50) NULL,
    Qty decimal(18, 3) NULL DEFAULT 0,
    MQty decimal(18, 3) NULL DEFAULT 0,
    TQty decimal(18, 3) NULL DEFAULT 0,
    PurchQty decimal(18, 3) NULL DEFAULT 0,
    SalesQty decimal(18, 3) NULL DEFAULT 0,
    MPurchQty decimal(18, 3) NULL DEFAULT 0,
    MSalesQty decimal(18, 3) NULL DEFAULT 0,
    TPurchQty decimal(18, 3) NULL DEFAULT 0,
    TSalesQty decimal(18, 3) NULL DEFAULT 0,
    Rate decimal(18, 2) NULL DEFAULT 0,
    Amount decimal(18, 2) NULL DEFAULT 0,
    Dr decimal(18, 2) NULL DEFAULT 0,
    Cr decimal(18, 2) NULL DEFAULT 0,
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

-- A bill-wise reference (a bill of a party that later payments settle); RefNo is the bill number.
CREATE TABLE AcRefMast (
    AcRefMastId varchar(50) NOT NULL PRIMARY KEY,
    RefNo varchar(50) NULL,
    BillDt datetime NULL,
    DueDt datetime NULL,
    BillAmt decimal(18, 2) NULL DEFAULT 0,
    PartyBillNo varchar(50) NULL,
    PartyBillDt datetime NULL,
    AcMastId varchar(50) NULL,
    AcHeadId varchar(50) NULL,
    AcSubId varchar(50) NULL,
    ConAcMastId varchar(50) NULL,
    BillmastId varchar(50) NULL,
    VoucherId varchar(50) NULL,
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

-- The amounts that documents put against a reference (none: on account). RefType 4 is a new reference
-- made by the document itself.
CREATE TABLE AcRefDet (
    AcRefDetId varchar(50) NOT NULL PRIMARY KEY,
    AcRefMastId varchar(50) NULL,
    RefType int NULL DEFAULT 0,
    AcMastId varchar(50) NULL,
    AcSubId varchar(50) NULL,
    BillmastId varchar(50) NULL,
    VoMastId varchar(50) NULL,
    VoucherId varchar(50) NULL,
    Dt datetime NULL,
    Dr decimal(18, 2) NULL DEFAULT 0,
    Cr decimal(18, 2) NULL DEFAULT 0,
    TdsDr decimal(18, 2) NULL DEFAULT 0,
    TdsCr decimal(18, 2) NULL DEFAULT 0,
    SurChargeDr decimal(18, 2) NULL DEFAULT 0,
    SurChargeCr decimal(18, 2) NULL DEFAULT 0,
    CessDr decimal(18, 2) NULL DEFAULT 0,
    CessCr decimal(18, 2) NULL DEFAULT 0,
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

-- The balance of each reference of an account and sub-account (AcRefMastId NULL: on account).
CREATE VIEW AcRefSum
AS
SELECT AcMastId, AcSubId, AcRefMastId, SUM(Cr - Dr) AS Bal
FROM AcRefDet
WHERE R = 0 AND T = 0
GROUP BY AcMastId, AcSubId, AcRefMastId
GO

CREATE VIEW AcRefSubSum
AS
SELECT AcMastId, AcSubId, AcRefMastId, LocId, SUM(Dr) AS Dr, SUM(Cr) AS Cr
FROM AcRefDet
WHERE R = 0 AND T = 0
GROUP BY AcMastId, AcSubId, AcRefMastId, LocId
GO

-- Provisions for a period: posted as a provision (VcTypeId #401) or as a journal bill (#403).
CREATE TABLE ProvTrMast (
    ProvTrMastId varchar(50) NOT NULL PRIMARY KEY,
    BillmastId varchar(50) NULL,
    BillNo varchar(50) NULL,
    Pfix varchar(20) NULL,
    Vcno int NULL,
    Sfix varchar(20) NULL,
    NoMastId varchar(50) NULL,
    NoEntryType int NULL DEFAULT 0,
    Dt datetime NULL,
    FromDt datetime NULL,
    ToDt datetime NULL,
    VcTypeId varchar(50) NULL,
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

CREATE TABLE ProvTrDet (
    ProvTrDetId varchar(50) NOT NULL PRIMARY KEY,
    ProvTrMastId varchar(50) NULL,
    BillmastId varchar(50) NULL,
    EffectCode varchar(50) NULL,
    IncomeExpAcMastID varchar(50) NULL,
    IncomeExpAcSubID varchar(50) NULL,
    BalsheetAcMastID varchar(50) NULL,
    BalsheetAcSubID varchar(50) NULL,
    Dr decimal(18, 2) NULL DEFAULT 0,
    Cr decimal(18, 2) NULL DEFAULT 0,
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

-- Why a transaction was cancelled (FactId: the cancelled row, ReasonId: an AllMast reason).
CREATE TABLE CancelRule (
    CancelRuleID varchar(50) NOT NULL PRIMARY KEY,
    FactId varchar(50) NULL,
    BillmastId varchar(50) NULL,
    Reason nvarchar(500) NULL,
    ReasonId varchar(50) NULL,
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

-- Cancelled bills: live rows with T = 1.
CREATE VIEW CanceledBillMast
AS
SELECT BillmastId, BillNo, Dt, EDT, VcTypeId, VcTypeSubId, TotCr, TotDr, Un, UcId, Uc, LocId, SecId, mid, uid, R, T, TNo
FROM Billmast
WHERE R = 0 AND T = 1
GO

-- Deleted bills: the deleted markers (R = 5), with who deleted them (the marker carries the deleter's TNo,
-- uid of the last post and the time of the delete).
CREATE VIEW DeletedBillMast
AS
SELECT Billmast.BillmastId, Billmast.BillNo, Billmast.Dt, Billmast.EDT, Billmast.VcTypeId, Billmast.VcTypeSubId,
    Billmast.TotCr, Billmast.TotDr, Billmast.Un, Billmast.UcId, Billmast.Uc, Billmast.LocId, Billmast.SecId,
    Billmast.mid, Billmast.uid, Billmast.R, Billmast.T, Billmast.TNo,
    AppUser.AppUserName AS DelAppUserName, AppUser.fullname AS DelFullName
FROM Billmast
LEFT OUTER JOIN AppUser ON Billmast.uid = AppUser.AppUserID
WHERE Billmast.R = 5
GO

-- Bills posted in entry mode, waiting for authorisation.
CREATE VIEW AuthenBillMast
AS
SELECT BillmastId, BillNo, Dt, EDT, VcTypeId, VcTypeSubId, TotCr, TotDr, Un, UcId, Uc, AID, AP, LocId, SecId, mid, uid, R, T, TNo
FROM Billmast
WHERE R IN (10, 11)
GO

-- Posted bills that nobody has verified yet.
CREATE VIEW PostBillMast
AS
SELECT BillmastId, BillNo, Dt, EDT, VcTypeId, VcTypeSubId, TotCr, TotDr, Un, UcId, Uc, LocId, SecId, mid, uid, R, T, TNo
FROM Billmast
WHERE R = 0 AND T = 0 AND (UcId IS NULL OR UcId = '')
GO

-- Receipts (#1) and payments (#2) in cash that the cashier has still to pass.
CREATE VIEW CashierVerify
AS
SELECT BillmastId, BillNo, Dt, EDT, VcTypeId, VcTypeSubId, TotCr, TotDr, Un, LocId, SecId, mid, uid, R, T, TNo
FROM Billmast
WHERE R = 0 AND VcTypeId IN ('#1', '#2') AND (UcId IS NULL OR UcId = '')
    AND BillmastId IN (SELECT BillmastId FROM Voucher WHERE AcMastId = '#C' AND R = 0)
GO

-- Undone (reverted) transactions: the before-image and the reason.
CREATE TABLE UndoRule (
    UndoRuleId varchar(50) NOT NULL PRIMARY KEY,
    FactId varchar(50) NULL,
    FactMid varchar(50) NULL,
    Reason nvarchar(500) NULL,
    xmlDs nvarchar(max) NULL,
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
