-- Places (country -> state -> district -> taluk -> village) in one tree: a country's parent is '#ROOT',
-- every other place's parent is the place one level up. The level views below follow the tree.
CREATE TABLE PlaceMast (
    PlaceMastId varchar(50) NOT NULL PRIMARY KEY,
    PlaceName nvarchar(200) NULL,
    PlaceNameK nvarchar(200) NULL,
    PlaceParentId varchar(50) NULL,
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

CREATE VIEW Country
AS
SELECT PlaceMastId AS CountryId, PlaceName, PlaceNameK, PlaceParentId, LocId, PhId, R, T
FROM PlaceMast
WHERE R = 0 AND PlaceParentId = '#ROOT'
GO

CREATE VIEW State
AS
SELECT s.PlaceMastId AS StateId, s.PlaceName, s.PlaceNameK, s.PlaceParentId, c.PlaceName AS CountryName, s.LocId, s.PhId, s.R, s.T
FROM PlaceMast s
INNER JOIN Country c ON s.PlaceParentId = c.CountryId
WHERE s.R = 0
GO

CREATE VIEW District
AS
SELECT d.PlaceMastId AS DistrictId, d.PlaceName, d.PlaceNameK, d.PlaceParentId, s.PlaceName AS StateName, d.LocId, d.PhId, d.R, d.T
FROM PlaceMast d
INNER JOIN State s ON d.PlaceParentId = s.StateId
WHERE d.R = 0
GO

CREATE VIEW Taluk
AS
SELECT t.PlaceMastId AS TalukId, t.PlaceName, t.PlaceNameK, t.PlaceParentId, d.PlaceName AS DistrictName, t.LocId, t.PhId, t.R, t.T
FROM PlaceMast t
INNER JOIN District d ON t.PlaceParentId = d.DistrictId
WHERE t.R = 0
GO

-- A village with the names of the places above it.
CREATE VIEW Village
AS
SELECT v.PlaceMastId AS VillageId, v.PlaceMastId, v.PlaceName, v.PlaceNameK,
    t.TalukId, t.PlaceName AS TalukName, t.PlaceNameK AS TalukNameK,
    d.DistrictId, d.PlaceName AS DistrictName, d.PlaceNameK AS DistrictNameK,
    s.StateId, s.PlaceName AS StateName, s.PlaceNameK AS StateNameK,
    c.CountryId, c.PlaceName AS CountryName, c.PlaceNameK AS CountryNameK,
    v.LocId, v.PhId, v.R, v.T
FROM PlaceMast v
INNER JOIN Taluk t ON v.PlaceParentId = t.TalukId
INNER JOIN District d ON t.PlaceParentId = d.DistrictId
INNER JOIN State s ON d.PlaceParentId = s.StateId
INNER JOIN Country c ON s.PlaceParentId = c.CountryId
WHERE v.R = 0
GO

-- Bank branches by IFSC code (a reference list loaded from the bank's file).
CREATE TABLE IFSCCodeList (
    IFSCMastId varchar(20) NOT NULL PRIMARY KEY,
    BKName nvarchar(200) NULL,
    BranchName nvarchar(200) NULL,
    MICRCode varchar(20) NULL,
    Address nvarchar(500) NULL,
    City nvarchar(100) NULL,
    District nvarchar(100) NULL,
    State nvarchar(100) NULL,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    CDT datetime NULL DEFAULT GETDATE()
)
GO
