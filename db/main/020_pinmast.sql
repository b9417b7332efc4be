-- PIN codes (postal codes) and their post offices.
CREATE TABLE PinMast (
    PinMastId varchar(50) NOT NULL PRIMARY KEY,
    PinCode varchar(20) NULL,
    Post nvarchar(200) NULL,
    PostK nvarchar(200) NULL,
    DistrictId varchar(50) NULL,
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

CREATE VIEW PinMastView
AS
SELECT PinMastId, PinCode, Post, PostK, DistrictId, LocId, R, T, TNo, EDT, PhId
FROM PinMast
WHERE R = 0
GO
