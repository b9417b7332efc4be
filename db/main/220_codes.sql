-- Codes, words and notes: pick-list codes, vehicles, the language dictionary, comments on any record.

-- Pick-list codes: Type 1 a list (PLEntityId names it), Type 2 a code in it (PLParentId its list).
CREATE TABLE PLCodeMast (
    PLCodeMastId varchar(50) NOT NULL PRIMARY KEY,
    PLCodeName nvarchar(200) NULL,
    NameK nvarchar(200) NULL,
    PLParentId varchar(50) NULL,
    PLEntityId varchar(50) NULL,
    PLCode varchar(50) NULL,
    IntCode int NULL DEFAULT 0,
    StrCode varchar(50) NULL,
    DecValue decimal(18, 4) NULL,
    IsAllow int NULL DEFAULT 0,
    Remark nvarchar(500) NULL,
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

CREATE TABLE VehicleMast (
    VehicleMastId varchar(50) NOT NULL PRIMARY KEY,
    VehicleNo varchar(50) NULL,
    VehicleName nvarchar(200) NULL,
    MenuItemId varchar(50) NULL,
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

-- An English word and the same word in a local language.
CREATE TABLE LangDict (
    LangDictId varchar(50) NOT NULL PRIMARY KEY,
    EngWord nvarchar(200) NULL,
    LangWord nvarchar(200) NULL,
    Lang varchar(20) NULL,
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

-- Notes that users attach to any record (FactTableId).
CREATE TABLE CommentMast (
    CommentMastId varchar(50) NOT NULL PRIMARY KEY,
    FactTableId varchar(50) NULL,
    Dt datetime NULL,
    Note nvarchar(max) NULL,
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

