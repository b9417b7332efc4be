-- Parties (customers, members): PartyMast with its addresses (Address: '#PA' permanent, '#CA' communication)
-- and their local-language copies; the views put a party together with its permanent address and places.

CREATE TABLE PartyMast (
    PartyMastId varchar(50) NOT NULL PRIMARY KEY,
    PartyNo varchar(50) NULL,
    Pfix varchar(20) NULL,
    Pzero varchar(20) NULL,
    VcNo int NULL DEFAULT 0,
    Sfix varchar(20) NULL,
    Dt datetime NULL,
    Salute varchar(50) NULL,
    Name nvarchar(200) NULL,
    Prelation varchar(50) NULL,
    Pname nvarchar(200) NULL,
    Sex varchar(10) NULL,
    BirthDt datetime NULL,
    AgeOnOpDt int NULL DEFAULT 0,
    PanNo varchar(20) NULL,
    AadharIdNo varchar(20) NULL,
    OrgTypeId varchar(50) NULL,
    OrgSaluteId varchar(50) NULL,
    OccupationId varchar(50) NULL,
    CasteId varchar(50) NULL,
    CategoryId varchar(50) NULL,
    DesignationId varchar(50) NULL,
    AreaId varchar(50) NULL,
    IntroPartyId varchar(50) NULL,
    IntroName nvarchar(200) NULL,
    PriPartyMastId varchar(50) NULL,
    ComAddressId varchar(50) NULL DEFAULT '#PA',
    AskMem int NULL DEFAULT 0,
    IsExpired int NULL DEFAULT 0,
    UcId varchar(50) NULL,
    MemId varchar(50) NULL,
    MemHdId varchar(50) NULL,
    MemHdPfix varchar(20) NULL,
    MemNoPfix varchar(20) NULL,
    MemNoPzero varchar(20) NULL,
    MemNoVcNo int NULL DEFAULT 0,
    MemNoSfix varchar(20) NULL,
    MemberNo varchar(50) NULL,
    MemShortAc nvarchar(200) NULL,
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

-- A party's name in a local language.
CREATE TABLE PartyMastK (
    PartyMastKId varchar(50) NOT NULL PRIMARY KEY,
    PartyMastId varchar(50) NULL,
    Lang varchar(20) NULL,
    SaluteK nvarchar(200) NULL,
    NameK nvarchar(200) NULL,
    PNameK nvarchar(200) NULL,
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

-- A party's addresses (AddCategoryId '#PA' permanent, '#CA' communication).
CREATE TABLE Address (
    AddressId varchar(50) NOT NULL PRIMARY KEY,
    PartyMastId varchar(50) NULL,
    AddCategoryId varchar(50) NULL,
    Salute varchar(50) NULL,
    Name nvarchar(200) NULL,
    Prelation varchar(50) NULL,
    Pname nvarchar(200) NULL,
    DoorNo nvarchar(200) NULL,
    Add1 nvarchar(200) NULL,
    Add2 nvarchar(200) NULL,
    Add3 nvarchar(200) NULL,
    PinMastId varchar(50) NULL,
    PinCode varchar(20) NULL,
    Post nvarchar(200) NULL,
    VillageId varchar(50) NULL,
    ResPhoneCode varchar(10) NULL,
    ResPhoneNo varchar(30) NULL,
    OfficePhoneCode varchar(10) NULL,
    OfficePhoneNo varchar(30) NULL,
    MobileCode varchar(10) NULL,
    MobileNo varchar(30) NULL,
    Email nvarchar(200) NULL,
    FaxNo varchar(30) NULL,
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

-- An address in a local language.
CREATE TABLE AddressK (
    AddressKId varchar(50) NOT NULL PRIMARY KEY,
    AddressId varchar(50) NULL,
    PartyMastId varchar(50) NULL,
    Lang varchar(20) NULL,
    SaluteK nvarchar(200) NULL,
    NameK nvarchar(200) NULL,
    PNameK nvarchar(200) NULL,
    DoorNoK nvarchar(200) NULL,
    Add1K nvarchar(200) NULL,
    Add2K nvarchar(200) NULL,
    Add3K nvarchar(200) NULL,
    PostK nvarchar(200) NULL,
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

-- The members of a party (family, partners).
CREATE TABLE PartyMem (
    PartyMemId varchar(50) NOT NULL PRIMARY KEY,
    PartyMastId varchar(50) NULL,
    Code varchar(20) NULL,
    Name nvarchar(200) NULL,
    PhoneCode varchar(10) NULL,
    PhoneNo varchar(30) NULL,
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

CREATE TABLE PartyNote (
    PartyNoteId varchar(50) NOT NULL PRIMARY KEY,
    PartyMastId varchar(50) NULL,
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

-- Kinds of organisation a party can be.
CREATE TABLE OrgType (
    OrgTypeId varchar(50) NOT NULL PRIMARY KEY,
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

CREATE TABLE OrgSalute (
    OrgSaluteId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
    NameK nvarchar(200) NULL,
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

-- Self-help-group promoters (Type 2).
CREATE TABLE ShgPromoter (
    ShgPromoterId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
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

-- Parties standing surety; AcSubId/AcHeadId the member account once it is known.
CREATE TABLE Surity (
    SurityId varchar(50) NOT NULL PRIMARY KEY,
    PartyMastId varchar(50) NULL,
    AcSubId varchar(50) NULL,
    AcHeadId varchar(50) NULL,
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

-- Temple module: the parties (devotees) of a temple.
CREATE TABLE PartyMastTemple (
    PartyMastTempleId varchar(50) NOT NULL PRIMARY KEY,
    PartyNo varchar(50) NULL,
    Name nvarchar(200) NULL,
    NameK nvarchar(200) NULL,
    GodCategoryId varchar(50) NULL,
    Star varchar(50) NULL,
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

-- Temple module: where a temple party lives.
CREATE TABLE AddressTemple (
    AddressTempleId varchar(50) NOT NULL PRIMARY KEY,
    PartyMastId varchar(50) NULL,
    PlaceMastId varchar(50) NULL,
    Add1 nvarchar(200) NULL,
    Add2 nvarchar(200) NULL,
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

-- Temple module: categories of gods.
CREATE TABLE GodCategory (
    GodCategoryId varchar(50) NOT NULL PRIMARY KEY,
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

-- Search prefixes of party account heads: typing the prefix finds parties under the head.
CREATE TABLE AcPartyHead (
    AcPartyHeadId varchar(50) NOT NULL PRIMARY KEY,
    AcPartyHdPfix varchar(20) NULL,
    AcHeadId varchar(50) NULL,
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

CREATE VIEW AddressAll
AS
SELECT Address.AddressId, Address.PartyMastId, Address.AddCategoryId, Address.Salute, Address.Name, Address.Prelation, Address.Pname,
    Address.DoorNo, Address.Add1, Address.Add2, Address.Add3, Address.PinMastId, Address.PinCode, Address.Post, Address.VillageId,
    Address.MobileNo, PartyMast.OrgSaluteId, OrgSalute.Name AS OrgSaluteName, OrgSalute.NameK AS OrgSaluteNameK, Address.R, Address.T
FROM Address
INNER JOIN PartyMast ON Address.PartyMastId = PartyMast.PartyMastId
LEFT OUTER JOIN OrgSalute ON PartyMast.OrgSaluteId = OrgSalute.OrgSaluteId
WHERE Address.R = 0
GO

CREATE VIEW AddressAllK
AS
SELECT AddressId, PartyMastId, Lang, SaluteK, NameK, PNameK, DoorNoK, Add1K, Add2K, Add3K, PostK
FROM AddressK
WHERE R = 0
GO

-- A party with its permanent address.
CREATE VIEW PartyAdd
AS
SELECT PartyMast.PartyMastId, PartyMast.Salute, PartyMast.Name, PartyMast.Prelation, PartyMast.Pname, Address.DoorNo, Address.Add1, Address.Add2,
    Address.Add3, Address.PinMastId, Address.PinCode, Address.Post, PartyMast.AreaId, Address.VillageId, Address.ResPhoneCode, Address.ResPhoneNo,
    Address.OfficePhoneCode, Address.OfficePhoneNo, Address.MobileCode, Address.MobileNo, Address.Email, PartyMast.PanNo, Address.FaxNo, PartyMast.Sex,
    PartyMast.CasteId, PartyMast.OccupationId, PartyMast.DesignationId, PartyMast.CategoryId, PartyMast.BirthDt, PartyMast.IntroPartyId,
    PartyMast.IntroName, PartyMast.AskMem, PartyMast.R, PartyMast.T
FROM PartyMast
LEFT OUTER JOIN Address ON PartyMast.PartyMastId = Address.PartyMastId AND Address.AddCategoryId = '#PA' AND Address.R = 0
WHERE PartyMast.R = 0
GO

-- The local-language copy of a party's permanent address.
CREATE VIEW PartyAddK
AS
SELECT AddressK.AddressKId AS PartyMastKId, AddressK.PartyMastId, AddressK.Lang, AddressK.SaluteK, AddressK.NameK, AddressK.PNameK,
    AddressK.DoorNoK, AddressK.Add1K, AddressK.Add2K, AddressK.Add3K, AddressK.PostK
FROM AddressK
INNER JOIN Address ON AddressK.AddressId = Address.AddressId AND Address.AddCategoryId = '#PA'
WHERE AddressK.R = 0
GO

-- Live parties for look-ups: number, name and permanent address.
CREATE VIEW PartyList
AS
SELECT PartyMast.PartyMastId, PartyMast.PartyNo, PartyMast.Pfix, PartyMast.VcNo, PartyMast.Sfix, PartyMast.Name, PartyMast.Pname,
    Address.DoorNo, Address.Add1, Address.Add2, Address.Add3, Address.Post, Address.PinCode, PartyMast.PanNo, PartyMast.MemberNo, PartyMast.MemHdPfix,
    PartyMast.AskMem, PartyMast.UcId, Address.MobileNo, Address.ResPhoneNo, Address.OfficePhoneNo, PartyMast.PriPartyMastId, PartyMast.T
FROM PartyMast
LEFT OUTER JOIN Address ON PartyMast.PartyMastId = Address.PartyMastId AND Address.AddCategoryId = '#PA' AND Address.R = 0
WHERE PartyMast.R = 0
GO

-- A party with its permanent address and the names of its places and codes.
CREATE VIEW PartyAll
AS
SELECT PartyMast.PartyMastId, PartyMast.PartyNo, PartyMast.Pfix, PartyMast.Pzero, PartyMast.VcNo, PartyMast.Sfix, PartyMast.Dt, PartyMast.Salute,
    PartyMast.Name, PartyMast.Prelation, PartyMast.Pname, Address.DoorNo, Address.Add1, Address.Add2, Address.Add3, Address.Post, Address.PinCode,
    Address.MobileNo, PartyMast.Sex, PartyMast.BirthDt, PartyMast.AgeOnOpDt, PartyMast.PanNo, PartyMast.AadharIdNo, PartyMast.OrgTypeId,
    PartyMast.OrgSaluteId, PartyMast.ComAddressId, PartyMast.MemId, PartyMast.MemberNo, PartyMast.PriPartyMastId,
    Area.Name AS AreaName, Area.NameK AS AreaNameK, Occupation.Name AS OccupationName, Occupation.NameK AS OccupationNameK,
    Village.VillageId, Village.PlaceName AS VillageName, Village.PlaceNameK, Village.TalukName, Village.TalukNameK, Village.DistrictName,
    Village.DistrictNameK, Village.StateName, Village.StateNameK, Village.CountryName, Village.CountryNameK, PartyMast.R, PartyMast.T
FROM PartyMast
LEFT OUTER JOIN Address ON PartyMast.PartyMastId = Address.PartyMastId AND Address.AddCategoryId = '#PA' AND Address.R = 0
LEFT OUTER JOIN Village ON Address.VillageId = Village.VillageId
LEFT OUTER JOIN AllMast Area ON PartyMast.AreaId = Area.AllMastId
LEFT OUTER JOIN AllMast Occupation ON PartyMast.OccupationId = Occupation.AllMastId
WHERE PartyMast.R = 0
GO
