-- The chart of accounts: groups (Type 1), ledgers (Type 2) and sub-accounts (Type 3) in one table, AcMast,
-- with the views that the code reads it through. AcParentId points to the parent group ('#ROOT' above the
-- top groups); AcSuperId is the primary group (Assets, Liabilities, ...) whose AcMastId equals its AcSuperId;
-- AcActId is the account's activity (#ACACTCASH, #BRDIV, ...). AcList holds one row per ancestor of each
-- account (SlNo 1 = the parent, 2 = the grandparent, ...).

CREATE TABLE AcMast (
    AcMastId varchar(100) NOT NULL PRIMARY KEY,
    Account nvarchar(200) NULL,
    AccountK nvarchar(200) NULL,
    Name nvarchar(200) NULL,
    ShortAc nvarchar(100) NULL,
    Type int NULL,
    AcParentId varchar(100) NULL,
    AcSuperId varchar(100) NULL,
    AcActId varchar(50) NULL,
    RefAcmastId varchar(100) NULL,
    DrCR int NULL DEFAULT 0,
    BalSheet int NULL DEFAULT 0,
    HasSubAc int NULL DEFAULT 0,
    LinkSub int NULL DEFAULT 0,
    BillToBill int NULL DEFAULT 0,
    Inveffect int NULL DEFAULT 0,
    ApplyTDS int NULL DEFAULT 0,
    ShrinkType int NULL DEFAULT 0,
    PartyRefType int NULL DEFAULT 0,
    DpIntCalcType int NULL DEFAULT 0,
    PrintOrder int NULL,
    Pname nvarchar(200) NULL,
    IsClosed int NULL DEFAULT 0,
    AcOpenDt datetime NULL,
    NoMastId varchar(50) NULL,
    NoEntryType int NULL DEFAULT 0,
    IsfromCenter int NULL DEFAULT 0,
    NoLocId varchar(50) NULL,
    SecId varchar(50) NULL,
    Pfix nvarchar(20) NULL,
    Vcno int NULL,
    Sfix nvarchar(20) NULL,
    Pzero nvarchar(20) NULL,
    PartyMastId varchar(100) NULL,
    BillmastId varchar(100) NULL,
    vatClassId varchar(50) NULL,
    VatHeadId varchar(100) NULL,
    LnsCalcTmpId varchar(50) NULL,
    PaySalDmdMastID varchar(50) NULL,
    UcId varchar(50) NULL,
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

-- What a ledger head adds to its AcMast row (AcHdExtraID = 'AXHD_' + AcMastId).
CREATE TABLE AcHdExtra (
    AcHdExtraID varchar(110) NOT NULL PRIMARY KEY,
    AcMastId varchar(100) NULL,
    isExpandSubAc int NULL DEFAULT 0,
    IsLnUsedMast int NULL DEFAULT 0,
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

-- The head's settings of the P20 module (P20AcHdExtraID = 'P20AC_' + AcMastId).
CREATE TABLE P20AcHdExtra (
    P20AcHdExtraID varchar(110) NOT NULL PRIMARY KEY,
    AcMastId varchar(100) NULL,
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

-- What a sub-account adds to its AcMast row: its own id (AcSubBaseId), status, member number and the
-- holder's particulars as entered with the account (for a party's account, AcSub reads the party's own and falls back on these).
CREATE TABLE AcExtra (
    AcExtraId varchar(110) NOT NULL PRIMARY KEY,
    AcMastId varchar(100) NULL,
    Salute nvarchar(20) NULL,
    Prelation nvarchar(200) NULL,
    DoorNo nvarchar(50) NULL,
    Add1 nvarchar(200) NULL,
    Add2 nvarchar(200) NULL,
    Add3 nvarchar(200) NULL,
    Post nvarchar(200) NULL,
    PinCode varchar(20) NULL,
    villageId varchar(50) NULL,
    OfficePhoneCode varchar(10) NULL,
    OfficePhoneNo varchar(30) NULL,
    ResPhoneCode varchar(10) NULL,
    ResPhoneNo varchar(30) NULL,
    MobileNo varchar(30) NULL,
    Email nvarchar(200) NULL,
    ContactPerson nvarchar(200) NULL,
    BirthDt datetime NULL,
    PartyNo nvarchar(50) NULL,
    TinNo varchar(30) NULL,
    EccNo varchar(30) NULL,
    CstNo varchar(30) NULL,
    GSTNO varchar(30) NULL,
    PanNo varchar(30) NULL,
    AadharIdNo varchar(30) NULL,
    VoterIdNo varchar(30) NULL,
    PassportNo varchar(30) NULL,
    DlNo varchar(30) NULL,
    RationCrdNo varchar(30) NULL,
    AddProofType nvarchar(50) NULL,
    AcSubBaseId varchar(100) NULL,
    AcSubParentId varchar(100) NULL,
    PriPartyMastId varchar(100) NULL,
    CollectorSubId varchar(100) NULL,
    ActiveType int NULL DEFAULT 0,
    FreezeType int NULL DEFAULT 0,
    HomeLocId varchar(50) NULL,
    MemberNo nvarchar(50) NULL,
    MemHdPfix nvarchar(20) NULL,
    MemShortAc nvarchar(100) NULL,
    BmrNo nvarchar(50) NULL,
    BmrDt datetime NULL,
    LicExpDt datetime NULL,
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

CREATE TABLE AcList (
    AcListId varchar(100) NOT NULL PRIMARY KEY,
    AcParentId varchar(100) NULL,
    AcMastId varchar(100) NULL,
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

-- Account activities; Type 2 marks the head-office / branch ones.
CREATE TABLE AcAct (
    AcActId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
    AcSuperId varchar(100) NULL,
    Type int NULL DEFAULT 0,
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

-- Second-language names of accounts, one row per account and language.
CREATE TABLE AcMastK (
    AcMastKId varchar(110) NOT NULL PRIMARY KEY,
    AcMastId varchar(100) NULL,
    Lang varchar(10) NULL,
    NameK nvarchar(200) NULL,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    TNo varchar(30) NULL,
    EDT datetime NULL,
    CDT datetime NULL DEFAULT GETDATE(),
    PhId varchar(20) NULL
)
GO

-- The numbering series of an account head per section.
CREATE TABLE AcNoSec (
    AcNoSecId varchar(100) NOT NULL PRIMARY KEY,
    AcMastId varchar(100) NULL,
    NoMastId varchar(50) NULL,
    NoLocId varchar(50) NULL,
    SecId varchar(50) NULL,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    TNo varchar(30) NULL,
    EDT datetime NULL,
    CDT datetime NULL DEFAULT GETDATE(),
    PhId varchar(20) NULL
)
GO

-- Sub-accounts of one head (AcMastId) that may be used under another head (AcHeadId), closed ones too when AllowClosedAc = 1.
CREATE TABLE AcLinkHasSub (
    AcLinkHasSubId varchar(100) NOT NULL PRIMARY KEY,
    AcMastId varchar(100) NULL,
    AcHeadId varchar(100) NULL,
    AllowClosedAc int NULL DEFAULT 0,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    TNo varchar(30) NULL,
    EDT datetime NULL,
    CDT datetime NULL DEFAULT GETDATE(),
    PhId varchar(20) NULL
)
GO

-- Opening balances of sub-accounts at the book beginning.
CREATE TABLE AcOp (
    AcOpId varchar(100) NOT NULL PRIMARY KEY,
    AcMastId varchar(100) NULL,
    BookBeginDT datetime NULL,
    OpAmt decimal(18, 2) NULL DEFAULT 0,
    OpCr decimal(18, 2) NULL DEFAULT 0,
    OpDr decimal(18, 2) NULL DEFAULT 0,
    OpInt decimal(18, 2) NULL DEFAULT 0,
    OpPInt decimal(18, 2) NULL DEFAULT 0,
    OpPaidInt decimal(18, 2) NULL DEFAULT 0,
    OpActualInt decimal(18, 2) NULL DEFAULT 0,
    OpIntDiff decimal(18, 2) NULL DEFAULT 0,
    OpProduct decimal(18, 2) NULL DEFAULT 0,
    OpDmd decimal(18, 2) NULL DEFAULT 0,
    OpTDS decimal(18, 2) NULL DEFAULT 0,
    OpTDSInt decimal(18, 2) NULL DEFAULT 0,
    DivDue decimal(18, 2) NULL DEFAULT 0,
    OpIntDt datetime NULL,
    LastTranDt datetime NULL,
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

-- Groups and ledgers with their parent's name.
CREATE VIEW Account
AS
SELECT a.AcMastId, a.Account, a.AccountK, a.Name, a.Type, a.AcParentId, p.Account AS AcParentName,
    p.AccountK AS AcParentNameK, p.PrintOrder AS AcParentPrintOrder, a.AcSuperId, a.AcActId, a.RefAcmastId,
    a.DrCR, a.BalSheet, a.HasSubAc, a.LinkSub, a.BillToBill, a.Inveffect, a.ApplyTDS, a.ShrinkType,
    a.PartyRefType, a.DpIntCalcType, a.PrintOrder, a.Pname, a.IsClosed, a.NoMastId, a.Pfix, a.Vcno, a.Sfix,
    a.vatClassId, a.VatHeadId, a.LnsCalcTmpId, a.PaySalDmdMastID, a.LocId, a.mid, a.uid, a.R, a.T, a.TNo,
    a.EDT, a.PhId
FROM AcMast a LEFT JOIN AcMast p ON p.AcMastId = a.AcParentId
WHERE a.Type = 1 OR a.Type = 2
GO

CREATE VIEW AccountGrp
AS
SELECT AcMastId, Account, AccountK, Type, AcParentId, AcSuperId, AcActId, RefAcmastId, DrCR, BalSheet,
    HasSubAc, LinkSub, NoMastId, PrintOrder, Pname, LocId, R, T, TNo, EDT, PhId
FROM AcMast
WHERE Type = 1
GO

-- The heads that vouchers post to (every account but sub-accounts).
CREATE VIEW AcHead
AS
SELECT AcMastId, Account, AccountK, Pfix, AcActId, Type, R, T
FROM AcMast
WHERE Type <> 3
GO

CREATE VIEW AcParent
AS
SELECT AcMastId, Account, AccountK, Pfix, R, T
FROM AcMast
GO

-- The account that describes a voucher line (its contra account).
CREATE VIEW DescACMast
AS
SELECT AcMastId, Account, AccountK, AcActId, R, T
FROM AcMast
GO

-- Sub-accounts with their head and branch.
CREATE VIEW AcSub
AS
SELECT a.AcMastId, a.Account, a.AccountK, a.Name, a.ShortAc, a.Type, a.AcParentId, p.Account AS AcParentName,
    p.AccountK AS AcParentNameK, p.Pfix AS AcPfix, p.BillToBill AS AcBillToBill, a.AcSuperId, a.AcActId,
    a.BalSheet, a.HasSubAc, a.LinkSub, a.Pfix, a.Vcno, a.Sfix, a.Pzero, a.Pname, a.PrintOrder, a.IsClosed,
    a.AcOpenDt, a.PartyMastId, a.NoMastId, a.UcId, a.SecId, l.Name AS BrName, l.BrPfix, x.AcSubBaseId,
    x.AcSubParentId, x.PriPartyMastId, x.CollectorSubId, x.ActiveType, x.FreezeType, x.HomeLocId, x.MemberNo,
    x.MemHdPfix, x.MemShortAc, x.BmrNo, x.BmrDt, x.LicExpDt, x.Salute, x.Prelation, x.DoorNo, x.Add1, x.Add2,
    x.Add3, x.Post, x.PinCode, x.villageId, x.OfficePhoneCode, x.OfficePhoneNo, x.ResPhoneCode, x.ResPhoneNo,
    x.MobileNo, x.Email, x.ContactPerson, x.BirthDt, x.PartyNo, x.TinNo, x.EccNo, x.CstNo, x.GSTNO, x.PanNo,
    x.AadharIdNo, x.VoterIdNo, x.PassportNo, x.DlNo, x.RationCrdNo, a.LocId, a.mid AS MId, a.uid, a.R, a.T, a.TNo,
    a.EDT, a.PhId
FROM AcMast a LEFT JOIN AcMast p ON p.AcMastId = a.AcParentId
    LEFT JOIN AcExtra x ON x.AcMastId = a.AcMastId AND x.R = 0
    LEFT JOIN LocSec l ON l.LocSecId = a.LocId
WHERE a.Type = 3
GO

-- The head-office and branch activities.
CREATE VIEW AcHoBrAct
AS
SELECT AcActId, Name
FROM AcAct
WHERE R = 0 AND T = 0 AND Type = 2
GO
