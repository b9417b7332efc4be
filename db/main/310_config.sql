-- Configuration: categories, rule sets and their feature roles, per-branch copies and the effective value of a
-- setting (ConfigMast, ConfigSub and UserConfig are in 010_core.sql). A UserConfig row sets a value for whatever
-- it names (a user, a rule set, a role, an account, an account group or type, a branch, a section); the
-- columns it leaves empty match anything.

CREATE TABLE ConfigCategory (
    ConfigCategoryId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
    ParentId varchar(50) NULL,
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

-- The choices of a setting.
CREATE TABLE ConfigDet (
    ConfigDetID varchar(50) NOT NULL PRIMARY KEY,
    ConfigMastID varchar(50) NULL,
    Name nvarchar(200) NULL,
    ValueType varchar(10) NULL,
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

CREATE TABLE RuleSet (
    RuleSetID varchar(50) NOT NULL PRIMARY KEY,
    RuleSetName nvarchar(200) NULL,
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

-- The features that a rule set allows, as set by its master rule set.
CREATE TABLE FeatureRole (
    FeatureRoleId varchar(50) NOT NULL PRIMARY KEY,
    RuleSetID varchar(50) NULL,
    MastRuleSetId varchar(50) NULL,
    Name nvarchar(200) NULL,
    IsAllow int NULL DEFAULT 0,
    SoftwareIdList varchar(500) NULL,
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

-- A branch's own defaults of the settings (LocId: the branch).
CREATE TABLE ConfigMastForBranch (
    ConfigMastForBranchId varchar(50) NOT NULL PRIMARY KEY,
    ConfigMastID varchar(50) NULL,
    ValueType varchar(10) NULL,
    NumValue decimal(18, 4) NULL,
    CharValue nvarchar(500) NULL,
    CharSubValue nvarchar(500) NULL,
    DtValue datetime NULL,
    AnyValue nvarchar(max) NULL,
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

-- A branch's own values of the settings per user and account (LocId: the branch).
CREATE TABLE UserConfigForBranch (
    UserConfigForBranchId varchar(50) NOT NULL PRIMARY KEY,
    ConfigMastID varchar(50) NULL,
    AppUserID varchar(50) NULL,
    AcActId varchar(50) NULL,
    AcMastId varchar(50) NULL,
    AcSuperId varchar(50) NULL,
    ValueType varchar(10) NULL,
    NumValue decimal(18, 4) NULL,
    CharValue nvarchar(500) NULL,
    CharSubValue nvarchar(500) NULL,
    DtValue datetime NULL,
    AnyValue nvarchar(max) NULL,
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

-- The settings (all, one, or built-in or not) with the rule set's value where it has one, else the default.
CREATE PROCEDURE GetConfigAll @ruleSetId varchar(50), @configMastId varchar(50) = NULL, @inBuilt int = NULL
AS
BEGIN
    SELECT ConfigMast.ConfigMastID, ConfigMast.ConfigName, ConfigMast.ConfigNo, ConfigMast.ConfigType, ConfigMast.ConfigCategoryId,
        ConfigMast.ErrorMessage, UserConfig.UserConfigId, @ruleSetId AS RuleSetID,
        ISNULL(UserConfig.ValueType, ConfigMast.ValueType) AS ValueType,
        CASE WHEN UserConfig.UserConfigId IS NULL THEN ConfigMast.NumValue ELSE UserConfig.NumValue END AS NumValue,
        CASE WHEN UserConfig.UserConfigId IS NULL THEN ConfigMast.CharValue ELSE UserConfig.CharValue END AS CharValue,
        CASE WHEN UserConfig.UserConfigId IS NULL THEN ConfigMast.CharSubValue ELSE UserConfig.CharSubValue END AS CharSubValue,
        CASE WHEN UserConfig.UserConfigId IS NULL THEN ConfigMast.DtValue ELSE UserConfig.DtValue END AS DtValue,
        CASE WHEN UserConfig.UserConfigId IS NULL THEN ConfigMast.AnyValue ELSE UserConfig.AnyValue END AS AnyValue
    FROM ConfigMast
    LEFT OUTER JOIN UserConfig ON UserConfig.ConfigMastID = ConfigMast.ConfigMastID AND UserConfig.RuleSetID = @ruleSetId
        AND UserConfig.AppUserID IS NULL AND UserConfig.R = 0 AND UserConfig.T = 0
    WHERE ConfigMast.R = 0 AND ConfigMast.T = 0
        AND (@configMastId IS NULL OR ConfigMast.ConfigMastID = @configMastId)
        AND (@inBuilt IS NULL OR ConfigMast.Inbuilt = @inBuilt)
    ORDER BY ConfigMast.ConfigNo
END
GO

-- The value of a setting that fits best: of the live UserConfig rows whose named columns all match (the user's
-- rule set standing for RuleSetID), the one that names the most, the user's own before the rule set's, the latest
-- ConfigDt up to @dt first; else the branch's default; else the setting's default.
CREATE PROCEDURE GetConfigValue @ConfigMastid varchar(50), @LocId varchar(50) = NULL, @AcMastId varchar(50) = NULL,
    @AppUserID varchar(50) = NULL, @AcActId varchar(50) = NULL, @AcSuperID varchar(50) = NULL, @SecID varchar(50) = NULL,
    @rolemastid varchar(50) = NULL, @dt datetime = NULL
AS
BEGIN
    DECLARE @ruleSetId varchar(50)
    SELECT @ruleSetId = RuleSetID FROM AppUser WHERE AppUserID = @AppUserID AND R = 0 AND T = 0
    IF @dt IS NULL
        SET @dt = GETDATE()

    SELECT TOP 1 ValueType, NumValue, DtValue, CharValue, CharSubValue, AnyValue
    FROM (
        SELECT ValueType, NumValue, DtValue, CharValue, CharSubValue, AnyValue, ConfigDt,
            CASE WHEN AppUserID IS NULL THEN 0 ELSE 1 END AS Own,
            CASE WHEN AppUserID IS NULL THEN 0 ELSE 1 END + CASE WHEN RuleSetID IS NULL THEN 0 ELSE 1 END
            + CASE WHEN RolemastID IS NULL THEN 0 ELSE 1 END + CASE WHEN AcMastId IS NULL THEN 0 ELSE 1 END
            + CASE WHEN AcActId IS NULL THEN 0 ELSE 1 END + CASE WHEN AcSuperId IS NULL THEN 0 ELSE 1 END
            + CASE WHEN ConfigLocId IS NULL THEN 0 ELSE 1 END + CASE WHEN ConfigSecId IS NULL THEN 0 ELSE 1 END AS Fit
        FROM UserConfig
        WHERE ConfigMastID = @ConfigMastid AND R = 0 AND T = 0
            AND (AppUserID IS NULL OR AppUserID = @AppUserID)
            AND (RuleSetID IS NULL OR RuleSetID = @ruleSetId)
            AND (RolemastID IS NULL OR RolemastID = @rolemastid)
            AND (AcMastId IS NULL OR AcMastId = @AcMastId)
            AND (AcActId IS NULL OR AcActId = @AcActId)
            AND (AcSuperId IS NULL OR AcSuperId = @AcSuperID)
            AND (ConfigLocId IS NULL OR ConfigLocId = @LocId)
            AND (ConfigSecId IS NULL OR ConfigSecId = @SecID)
            AND (ConfigDt IS NULL OR ConfigDt <= @dt)
        UNION ALL
        SELECT ValueType, NumValue, DtValue, CharValue, CharSubValue, AnyValue, NULL, 0, -1
        FROM ConfigMastForBranch
        WHERE ConfigMastID = @ConfigMastid AND LocId = @LocId AND R = 0 AND T = 0
        UNION ALL
        SELECT ValueType, NumValue, DtValue, CharValue, CharSubValue, AnyValue, NULL, 0, -2
        FROM ConfigMast
        WHERE ConfigMastID = @ConfigMastid
    ) AS Fits
    ORDER BY Fit DESC, Own DESC, ConfigDt DESC
END
GO
