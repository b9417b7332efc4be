-- Numbering: a series (NoMast) with its dated configurations (NoConfig: prefix, suffix, duplicate-check cycle,
-- manual or automatic entry), the counters that GetNewNoAddSequence advances (NoTran), and the masks that lay
-- a number out (NoMask with its elements NoMaskDet; NoMastMask ties a series or a series type to a mask).
-- NoGenCode scopes a counter: S section, LS location and section, L and LA location, DT district and taluk,
-- N the whole series. PrdTypeId is the duplicate-check cycle: #NR never, #NY year, #NF financial year,
-- #ND day, #NT month. NoElementType: 1 location prefix, 2 section prefix, 3 head prefix, 4 prefix,
-- 5 number, 6 suffix, 7 district code, 8 taluk code.

CREATE TABLE NoMast (
    NoMastId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
    Abrv nvarchar(20) NULL,
    NoGenCode varchar(10) NULL,
    NoMastType int NULL,
    BrPrefixType int NULL DEFAULT 0,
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

-- A series' configuration from Dt on; the latest one not after a document's date applies.
CREATE TABLE NoConfig (
    NoConfigId varchar(50) NOT NULL PRIMARY KEY,
    NoMastId varchar(50) NULL,
    Dt datetime NULL,
    PrdTypeId varchar(10) NULL,
    Pfix nvarchar(15) NULL,
    Sfix nvarchar(15) NULL,
    NoEntryType int NULL DEFAULT 0,
    ChkDupli int NULL DEFAULT 0,
    SQFillType int NULL DEFAULT 0,
    EnablePfix int NULL DEFAULT 0,
    SQPosition int NULL DEFAULT 0,
    SQSaparator nvarchar(10) NULL,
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

-- The last number given per configuration and scope.
CREATE TABLE NoTran (
    NoTranId varchar(300) NOT NULL PRIMARY KEY,
    NoConfigId varchar(50) NULL,
    NoMastId varchar(50) NULL,
    NoLocId varchar(50) NULL,
    NoSecId varchar(50) NULL,
    ShgDistrictId varchar(50) NULL,
    ShgTalukId varchar(50) NULL,
    AddSq nvarchar(20) NULL,
    LastNo int NOT NULL DEFAULT 0,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    TNo varchar(30) NULL,
    EDT datetime NULL,
    CDT datetime NULL DEFAULT GETDATE(),
    PhId varchar(20) NULL
)
GO

CREATE TABLE NoMask (
    NoMaskId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
    NoGenCode varchar(10) NULL,
    NoWidth int NULL DEFAULT 0,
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

CREATE TABLE NoMaskDet (
    NoMaskDetId varchar(50) NOT NULL PRIMARY KEY,
    NoMaskId varchar(50) NULL,
    NoElementType int NULL,
    NoElementOrd int NULL,
    ElementWidth int NULL DEFAULT 0,
    PrefixChar nvarchar(1) NULL,
    SqFillType int NULL DEFAULT 0,
    Saparator nvarchar(10) NULL,
    SaparatorPosition int NULL DEFAULT 0,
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

-- The mask of a series (NoMastId), or of every series of a type (NoMastId NULL, NoMastType).
CREATE TABLE NoMastMask (
    NoMastMaskId varchar(50) NOT NULL PRIMARY KEY,
    NoMastId varchar(50) NULL,
    NoMastType int NULL,
    NoMaskId varchar(50) NULL,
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

-- The series that use each mask.
CREATE VIEW NoMaskDependency
AS
SELECT NoMastMask.NoMaskId, NoMast.NoMastId, NoMast.Name
FROM NoMastMask INNER JOIN NoMast ON NoMast.NoMastId = NoMastMask.NoMastId
WHERE NoMastMask.R = 0 AND NoMast.R = 0
GO

-- The configuration of a series that applies on @date (the latest one for the date 1900-01-01).
CREATE PROCEDURE GetNoConfigDetailByNomastid @NoMastId varchar(50), @date datetime, @LocID varchar(50), @SecID varchar(50)
AS
BEGIN
    SELECT TOP 1 NoConfig.NoConfigId, ISNULL(NoConfig.PrdTypeId, '#NR') AS prdTypeId, ISNULL(NoConfig.Pfix, '') AS pfix,
        ISNULL(NoConfig.Sfix, '') AS sfix, ISNULL(NoConfig.NoEntryType, 0) AS noEntryType, ISNULL(NoConfig.ChkDupli, 0) AS chkDupli,
        ISNULL(NoMast.NoGenCode, '') AS nogencode, ISNULL(NoConfig.SQFillType, 0) AS SQFilltype
    FROM NoConfig INNER JOIN NoMast ON NoMast.NoMastId = NoConfig.NoMastId
    WHERE NoConfig.NoMastId = @NoMastId AND NoConfig.R = 0 AND NoConfig.T = 0 AND NoMast.R = 0
        AND (@date IS NULL OR @date <= '1900-01-01' OR NoConfig.Dt IS NULL OR NoConfig.Dt <= @date)
    ORDER BY NoConfig.Dt DESC
END
GO

-- Advances the counter of the series' configuration that applies on @date, in the scope that its NoGenCode
-- names, and gives the new number. With the configuration's EnablePfix set, @AddSq is the prefix and keeps a
-- counter of its own. @mOutVcno stays NULL when the series has no configuration.
CREATE PROCEDURE GetNewNoAddSequence @NoMastId varchar(50), @date datetime, @NoLocId varchar(50), @NoSecId varchar(50),
    @PhID varchar(20), @ShgDistrictID varchar(50), @ShgTalukID varchar(50), @AddSq nvarchar(20),
    @mOutSFix nvarchar(15) OUTPUT, @mOutPFix nvarchar(15) OUTPUT, @mOutVcno int OUTPUT, @mOutNo nvarchar(50) OUTPUT,
    @mNoGenCode varchar(10) OUTPUT, @mSQPosition int OUTPUT, @mSQSaparator nvarchar(10) OUTPUT, @mEnableAddSq int OUTPUT
AS
BEGIN
    DECLARE @NoConfigId varchar(50), @loc varchar(50), @sec varchar(50), @dist varchar(50), @taluk varchar(50),
        @sq nvarchar(20), @NoTranId varchar(300)
    SET @mOutVcno = NULL
    SELECT @mNoGenCode = ISNULL(NoGenCode, '') FROM NoMast WHERE NoMastId = @NoMastId AND R = 0
    SELECT TOP 1 @NoConfigId = NoConfigId, @mOutPFix = ISNULL(Pfix, ''), @mOutSFix = ISNULL(Sfix, ''),
        @mSQPosition = ISNULL(SQPosition, 0), @mSQSaparator = ISNULL(SQSaparator, ''), @mEnableAddSq = ISNULL(EnablePfix, 0)
    FROM NoConfig
    WHERE NoMastId = @NoMastId AND R = 0 AND T = 0
        AND (@date IS NULL OR @date <= '1900-01-01' OR Dt IS NULL OR Dt <= @date)
    ORDER BY Dt DESC
    IF @NoConfigId IS NULL
        RETURN
    SET @loc = CASE WHEN @mNoGenCode IN ('L', 'LS', 'LA') THEN ISNULL(@NoLocId, '') ELSE '' END
    SET @sec = CASE WHEN @mNoGenCode IN ('S', 'LS') THEN ISNULL(@NoSecId, '') ELSE '' END
    SET @dist = CASE WHEN @mNoGenCode = 'DT' THEN ISNULL(@ShgDistrictID, '') ELSE '' END
    SET @taluk = CASE WHEN @mNoGenCode = 'DT' THEN ISNULL(@ShgTalukID, '') ELSE '' END
    SET @sq = ''
    IF @mEnableAddSq = 1 AND ISNULL(@AddSq, '') <> ''
    BEGIN
        SET @sq = @AddSq
        SET @mOutPFix = @AddSq
    END
    SET @NoTranId = @NoConfigId + '|' + @loc + '|' + @sec + '|' + @dist + '|' + @taluk + '|' + @sq
    IF NOT EXISTS (SELECT NoTranId FROM NoTran WHERE NoTranId = @NoTranId)
        INSERT INTO NoTran (NoTranId, NoConfigId, NoMastId, NoLocId, NoSecId, ShgDistrictId, ShgTalukId, AddSq, LastNo, PhId, EDT)
        VALUES (@NoTranId, @NoConfigId, @NoMastId, @loc, @sec, @dist, @taluk, @sq, 0, @PhID, GETDATE())
    UPDATE NoTran SET LastNo = LastNo + 1, EDT = GETDATE() WHERE NoTranId = @NoTranId
    SELECT @mOutVcno = LastNo FROM NoTran WHERE NoTranId = @NoTranId
    IF @sq <> '' AND @mSQSaparator <> ''
        SET @mOutNo = @mOutPFix + @mSQSaparator + CAST(@mOutVcno AS varchar(20)) + @mOutSFix
    ELSE
        SET @mOutNo = @mOutPFix + CAST(@mOutVcno AS varchar(20)) + @mOutSFix
END
GO

-- The account mask that the code falls back on (NomastDB.setAccountNoAsPerNoMask, getNoMaskIdByNoMastID):
-- prefix, number and suffix side by side.
INSERT INTO NoMask (NoMaskId, Name, NoGenCode, NoWidth, R, T) VALUES ('#NOMASK1', 'Account number', 'LS', 0, 0, 0)
GO
INSERT INTO NoMaskDet (NoMaskDetId, NoMaskId, NoElementType, NoElementOrd, ElementWidth, PrefixChar, R, T)
VALUES ('#NOMASK1_1', '#NOMASK1', 4, 1, 0, '', 0, 0)
GO
INSERT INTO NoMaskDet (NoMaskDetId, NoMaskId, NoElementType, NoElementOrd, ElementWidth, PrefixChar, R, T)
VALUES ('#NOMASK1_2', '#NOMASK1', 5, 2, 0, '', 0, 0)
GO
INSERT INTO NoMaskDet (NoMaskDetId, NoMaskId, NoElementType, NoElementOrd, ElementWidth, PrefixChar, R, T)
VALUES ('#NOMASK1_3', '#NOMASK1', 6, 3, 0, '', 0, 0)
GO
