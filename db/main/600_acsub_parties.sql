-- Sub-accounts together with their holders: the views that need the parties (230_parties.sql) and the generic
-- masters (210_allmast.sql), which load after the chart of accounts (100_acmast.sql).

-- Sub-accounts with their head and branch. A sub-account of a party (PartyMastId set) takes the holder's
-- particulars from the party and its permanent address ('#PA'), and the member number that
-- PartyDB.updatePartyMemberNo writes to the party; otherwise, and for what the party lacks, those entered with
-- the account (AcExtra). TaxNo is the GST number, else the TIN.
ALTER VIEW AcSub
AS
SELECT a.AcMastId, a.Account, a.AccountK, a.Name, a.ShortAc, a.Type, a.AcParentId, p.Account AS AcParentName,
    p.AccountK AS AcParentNameK, p.Pfix AS AcPfix, p.BillToBill AS AcBillToBill, a.AcSuperId, a.AcActId,
    a.BalSheet, a.HasSubAc, a.LinkSub, a.Pfix, a.Vcno, a.Sfix, a.Pzero, a.Pname, a.PrintOrder, a.IsClosed,
    a.AcOpenDt, a.PartyMastId, a.NoMastId, a.UcId, a.SecId, l.Name AS BrName, l.BrPfix, x.AcSubBaseId,
    x.AcSubParentId, COALESCE(pm.PriPartyMastId, x.PriPartyMastId) AS PriPartyMastId, x.CollectorSubId, x.ActiveType,
    x.FreezeType, x.HomeLocId, COALESCE(pm.MemberNo, x.MemberNo) AS MemberNo, COALESCE(pm.MemHdPfix, x.MemHdPfix) AS MemHdPfix,
    COALESCE(pm.MemShortAc, x.MemShortAc) AS MemShortAc, x.BmrNo, x.BmrDt, x.LicExpDt,
    COALESCE(pm.Salute, x.Salute) AS Salute, COALESCE(pm.Prelation, x.Prelation) AS Prelation,
    COALESCE(ad.DoorNo, x.DoorNo) AS DoorNo, COALESCE(ad.Add1, x.Add1) AS Add1, COALESCE(ad.Add2, x.Add2) AS Add2,
    COALESCE(ad.Add3, x.Add3) AS Add3, COALESCE(ad.Post, x.Post) AS Post, COALESCE(ad.PinCode, x.PinCode) AS PinCode,
    COALESCE(ad.VillageId, x.villageId) AS villageId, COALESCE(ad.OfficePhoneCode, x.OfficePhoneCode) AS OfficePhoneCode,
    COALESCE(ad.OfficePhoneNo, x.OfficePhoneNo) AS OfficePhoneNo, COALESCE(ad.ResPhoneCode, x.ResPhoneCode) AS ResPhoneCode,
    COALESCE(ad.ResPhoneNo, x.ResPhoneNo) AS ResPhoneNo, ad.MobileCode, COALESCE(ad.MobileNo, x.MobileNo) AS MobileNo,
    COALESCE(ad.Email, x.Email) AS Email, ad.FaxNo, x.ContactPerson, COALESCE(pm.BirthDt, x.BirthDt) AS BirthDt,
    COALESCE(pm.PartyNo, x.PartyNo) AS PartyNo, x.TinNo, x.EccNo, x.CstNo, x.GSTNO, COALESCE(x.GSTNO, x.TinNo) AS TaxNo,
    COALESCE(pm.PanNo, x.PanNo) AS PanNo, COALESCE(pm.AadharIdNo, x.AadharIdNo) AS AadharIdNo, x.VoterIdNo, x.PassportNo,
    x.DlNo, x.RationCrdNo, x.AddProofType, a.LocId, a.mid AS MId, a.uid, a.R, a.T, a.TNo, a.EDT, a.PhId
FROM AcMast a LEFT JOIN AcMast p ON p.AcMastId = a.AcParentId
    LEFT JOIN AcExtra x ON x.AcMastId = a.AcMastId AND x.R = 0
    LEFT JOIN LocSec l ON l.LocSecId = a.LocId
    LEFT JOIN PartyMast pm ON pm.PartyMastId = a.PartyMastId AND pm.R = 0
    LEFT JOIN Address ad ON ad.PartyMastId = pm.PartyMastId AND ad.AddCategoryId = '#PA' AND ad.R = 0
WHERE a.Type = 3
GO

-- Sub-accounts for the reports: AcSub with the member head's prefix under the name the reports read.
CREATE VIEW AcSubAll
AS
SELECT AcSub.*, AcSub.MemHdPfix AS MemAcPfix
FROM AcSub
GO

-- Second-language particulars of sub-accounts, one row per language (Lang): the account's name (AcMastK) and
-- its party's name and permanent address (PartyAddK; PartyLang is their language, NULL when the party has none
-- in the account's language).
CREATE VIEW AcSubK
AS
SELECT a.AcMastId, COALESCE(k.Lang, pk.Lang) AS Lang, pk.Lang AS PartyLang, pk.SaluteK,
    COALESCE(pk.NameK, k.NameK) AS NameK, pk.PNameK, pk.DoorNoK, pk.Add1K, pk.Add2K, pk.Add3K, pk.PostK
FROM AcMast a
    LEFT JOIN AcMastK k ON k.AcMastId = a.AcMastId AND k.R = 0
    LEFT JOIN PartyAddK pk ON pk.PartyMastId = a.PartyMastId AND (k.Lang IS NULL OR pk.Lang = k.Lang)
WHERE a.Type = 3 AND (k.AcMastKId IS NOT NULL OR pk.PartyMastId IS NOT NULL)
GO

-- The share accounts (sub-accounts under share capital) with their holder's party number.
CREATE VIEW ShareViewAll
AS
SELECT a.AcMastId, a.Account, a.AcParentId, a.Name, a.PartyMastId, pm.PartyNo, a.R, a.T
FROM AcMast a
    INNER JOIN PartyMast pm ON pm.PartyMastId = a.PartyMastId AND pm.R = 0
WHERE a.Type = 3 AND a.AcSuperId = '#ACMASSHARECAPITAL' AND a.R = 0
GO

-- The heads that a party holds live sub-accounts under, with the features of each head.
CREATE VIEW PartyHeads
AS
SELECT s.PartyMastId, s.AcMastId AS AcSubId, s.Account AS AcSubNo, s.AcParentId AS AcHeadId, h.Account AS AcHead,
    h.Pfix AS AcPfix, h.AcSuperId, h.AcActId, h.BillToBill, h.LinkSub, h.ApplyTDS, h.DpIntCalcType, s.IsClosed
FROM AcMast s
    INNER JOIN AcMast h ON h.AcMastId = s.AcParentId
WHERE s.Type = 3 AND s.R = 0 AND s.PartyMastId IS NOT NULL
GO

-- Self-help-group centres and the circles under them; a circle's animator is a sub-account.
CREATE TABLE shgCentre (
    shgCentreId varchar(50) NOT NULL PRIMARY KEY,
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

CREATE TABLE ShgCircle (
    ShgCircleId varchar(50) NOT NULL PRIMARY KEY,
    Code nvarchar(50) NULL,
    shgCentreId varchar(50) NULL,
    AnimatorAcSubId varchar(100) NULL,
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

-- The live slabs of a slab table with the name of each slab's sub-type (a generic master).
CREATE VIEW PrdSlabTrDetALL
AS
SELECT d.PrdSlabTrDetId, d.PrdSlabTrId, d.Name, d.FPrd, d.TPrd, d.FAmt, d.TAmt, d.Rate, d.PrdSlSubType,
    s.Name AS PrdSlSubTypeName, d.Provision1, d.Provision2, d.PrintOrder, d.LocId, d.R, d.T
FROM PrdSlabTrDet d
    LEFT JOIN AllMast s ON s.AllMastId = d.PrdSlSubType
WHERE d.R = 0
GO
