-- Locations: kinds of location, and which locations and sections may enter (LocRight, UserLS) and view
-- (LocView, UserLSView) the books of which: per location (when the user's IsSelectedEntry / IsSelectedView is 0)
-- or per user (when it is 1).

-- Kinds of location (branch, extension counter, ...).
CREATE TABLE LocKind (
    LocKindId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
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

-- A location's names and report footers in a local language.
CREATE TABLE LocSecK (
    LocSecKId varchar(50) NOT NULL PRIMARY KEY,
    LocSecId varchar(50) NULL,
    Lang varchar(20) NULL,
    NameK nvarchar(200) NULL,
    MailNameK nvarchar(200) NULL,
    Add1K nvarchar(200) NULL,
    Add2K nvarchar(200) NULL,
    Add3K nvarchar(200) NULL,
    PostK nvarchar(200) NULL,
    RptFoot1K nvarchar(500) NULL,
    RptFoot2K nvarchar(500) NULL,
    RptFoot3K nvarchar(500) NULL,
    RptFoot4K nvarchar(500) NULL,
    RptFoot5K nvarchar(500) NULL,
    RptFoot6K nvarchar(500) NULL,
    RptFinFoot1K nvarchar(500) NULL,
    RptFinFoot2K nvarchar(500) NULL,
    RptFinFoot3K nvarchar(500) NULL,
    RptFinFoot4K nvarchar(500) NULL,
    RptFinFoot5K nvarchar(500) NULL,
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

-- The locations and sections (SecId) that users of a location (LocSecId) may enter in.
CREATE TABLE LocRight (
    LocRightId varchar(50) NOT NULL PRIMARY KEY,
    LocSecId varchar(50) NULL,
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

-- The locations and sections (SecId) whose books users of a location (LocSecId) may view.
CREATE TABLE LocView (
    LocViewId varchar(50) NOT NULL PRIMARY KEY,
    LocSecId varchar(50) NULL,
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

-- The locations and sections a user may enter in, when the user's IsSelectedEntry is 1.
CREATE TABLE UserLS (
    UserLSId varchar(50) NOT NULL PRIMARY KEY,
    AppUserId varchar(50) NULL,
    LocSecId varchar(50) NULL,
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

-- The locations and sections a user may view, when the user's IsSelectedView is 1.
CREATE TABLE UserLSView (
    UserLSViewId varchar(50) NOT NULL PRIMARY KEY,
    AppUserId varchar(50) NULL,
    LocSecId varchar(50) NULL,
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

-- The date from which an account's books begin at a location.
CREATE TABLE LocAcBegin (
    LocAcBeginId varchar(50) NOT NULL PRIMARY KEY,
    LocSecId varchar(50) NULL,
    AcMastId varchar(50) NULL,
    Dt datetime NULL,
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

