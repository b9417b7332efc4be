-- The photos and signatures of parties (AuthenticationLstDB.getPhotoSignAuthList): ImageCode 'P' a
-- photo, otherwise a signature; UcId/Uc the user who verified it (empty while it waits for verification).
CREATE TABLE PhotoMast (
    PhotoMastId varchar(50) NOT NULL PRIMARY KEY,
    PartyMastId varchar(50) NULL,
    PartyNo varchar(50) NULL,
    Name nvarchar(200) NULL,
    ImageCode varchar(5) NULL,
    Photo varbinary(max) NULL,
    Un nvarchar(100) NULL,
    UcId varchar(50) NULL,
    Uc nvarchar(100) NULL,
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
