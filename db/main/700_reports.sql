-- The report builder (generic query reports), the saved queries it runs, the data dictionary and the
-- data-export mappings.

-- A generic query-report design.
CREATE TABLE GQRptMast (
    GQRptMastId varchar(50) NOT NULL PRIMARY KEY,
    ReportName nvarchar(200) NULL,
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

-- A table (or view) that reports may query, under an alias.
CREATE TABLE GQTblMast (
    GQTblMastId varchar(50) NOT NULL PRIMARY KEY,
    TableName varchar(100) NULL,
    Alias nvarchar(100) NULL,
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

-- The tables a report design draws on.
CREATE TABLE GQRptTbl (
    GQRptTblId varchar(50) NOT NULL PRIMARY KEY,
    GQRptMastId varchar(50) NULL,
    GQTblMastId varchar(50) NULL,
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

-- The operators a query condition may use.
CREATE TABLE GQOperator (
    GQOperatorId varchar(50) NOT NULL PRIMARY KEY,
    OperatorSymbol varchar(20) NULL,
    OperatorName nvarchar(100) NULL,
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

-- A field of a report table: Type N/S/D (numeric, string, date), ControlType cb/dtp/cal (combo, date picker,
-- calculator), QueryString the look-up that fills its combo, IsAutoFill 1 when a report shows it by default.
CREATE TABLE GQField (
    GQFieldId varchar(50) NOT NULL PRIMARY KEY,
    GQTblMastId varchar(50) NULL,
    FieldName varchar(100) NULL,
    DisplayName nvarchar(200) NULL,
    Type varchar(5) NULL,
    ControlType varchar(10) NULL,
    IsIdField int NULL DEFAULT 0,
    QueryString nvarchar(max) NULL,
    IsAutoFill int NULL DEFAULT 0,
    GQOperatorId varchar(50) NULL,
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

-- A saved query of a report: the query and order text for the grid (Q...) and for the printed report (Cr...).
CREATE TABLE GQMast (
    GQMastId varchar(50) NOT NULL PRIMARY KEY,
    GQRptMastId varchar(50) NULL,
    QueryFilename nvarchar(200) NULL,
    QQueryString nvarchar(max) NULL,
    QOrderString nvarchar(max) NULL,
    CrQueryString nvarchar(max) NULL,
    CrOrderString nvarchar(max) NULL,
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

-- The conditions of a saved query, in SlNo order: [QJoin] [QOpenBracket] QFields QOperator Qvalue [QCloseBracket].
CREATE TABLE GQDet (
    GQDetId varchar(50) NOT NULL PRIMARY KEY,
    GQMastId varchar(50) NULL,
    QJoin varchar(10) NULL,
    QOpenBracket varchar(10) NULL,
    QFields nvarchar(200) NULL,
    QOperator varchar(20) NULL,
    Qvalue nvarchar(500) NULL,
    QCloseBracket varchar(10) NULL,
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

-- The sort of a saved query: field and ASC/DESC.
CREATE TABLE GQOrderDet (
    GQOrderDetId varchar(50) NOT NULL PRIMARY KEY,
    GQMastId varchar(50) NULL,
    GQFields nvarchar(200) NULL,
    GQOrderBy varchar(10) NULL,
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

-- The fields a report may use: every live field of every live table of the report.
CREATE PROCEDURE GetGQField @ReportId varchar(50)
AS
BEGIN
    SELECT GQField.GQFieldId, GQField.FieldName, GQField.DisplayName, GQField.Type, GQField.ControlType, GQField.IsIdField,
        GQField.QueryString, GQField.IsAutoFill, GQField.GQOperatorId, GQOperator.OperatorSymbol,
        GQTblMast.GQTblMastId, GQTblMast.TableName, GQTblMast.Alias
    FROM GQRptTbl
        INNER JOIN GQTblMast ON GQRptTbl.GQTblMastId = GQTblMast.GQTblMastId
        INNER JOIN GQField ON GQTblMast.GQTblMastId = GQField.GQTblMastId
        LEFT OUTER JOIN GQOperator ON GQField.GQOperatorId = GQOperator.GQOperatorId
    WHERE GQRptTbl.GQRptMastId = @ReportId AND GQRptTbl.R = 0 AND GQRptTbl.T = 0
        AND GQTblMast.R = 0 AND GQTblMast.T = 0 AND GQField.R = 0 AND GQField.T = 0
    ORDER BY GQTblMast.TableName, GQField.SlNo
END
GO

-- The data dictionary: a described table (FieldListType I inbuilt, U user field, P programmer) and its fields.
CREATE TABLE MetaTable (
    MetaTableId varchar(50) NOT NULL PRIMARY KEY,
    MetaTableName varchar(100) NULL,
    FieldListType varchar(5) NULL,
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

CREATE TABLE MetaField (
    MetaFieldId varchar(50) NOT NULL PRIMARY KEY,
    MetaTableId varchar(50) NULL,
    FieldName varchar(100) NULL,
    DisplayName nvarchar(200) NULL,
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

-- The display names of the user-defined columns of a generic master (AllMast).
CREATE TABLE Metacol (
    MetaColId varchar(50) NOT NULL PRIMARY KEY,
    AllMastId varchar(50) NULL,
    FieldName varchar(100) NULL,
    DisplayName nvarchar(200) NULL,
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

-- Field aliases: ForeignKey in TblName stands for OriginalField of OriginalTbl.
CREATE TABLE FrnKeyRef (
    FrnKeyRefId varchar(50) NOT NULL PRIMARY KEY,
    TblName varchar(100) NULL,
    ForeignKey varchar(100) NULL,
    OriginalTbl varchar(100) NULL,
    OriginalField varchar(100) NULL,
    LocId varchar(50) NULL,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    TNo varchar(30) NULL,
    EDT datetime NULL,
    CDT datetime NULL DEFAULT GETDATE(),
    PhId varchar(20) NULL
)
GO

-- Every field of every table (U), view (V) and system table (S) with its description (MS_Description).
CREATE VIEW FieldList
AS
SELECT sysobjects.name AS TblName, syscolumns.name AS Name, RTRIM(sysobjects.xtype) AS TblType,
    CAST(sys.extended_properties.value AS nvarchar(500)) AS FldDesc
FROM sysobjects
    INNER JOIN syscolumns ON sysobjects.id = syscolumns.id
    LEFT OUTER JOIN sys.extended_properties ON sys.extended_properties.major_id = syscolumns.id
        AND sys.extended_properties.minor_id = syscolumns.colid AND sys.extended_properties.name = 'MS_Description'
WHERE sysobjects.xtype IN ('U', 'V', 'S')
GO

-- A data-export mapping and its columns in ColOrder.
CREATE TABLE IntExportMast (
    IntExportMastId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
    ExportFile nvarchar(500) NULL,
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

CREATE TABLE IntExportDet (
    IntExportDetId varchar(50) NOT NULL PRIMARY KEY,
    IntExportMastId varchar(50) NULL,
    FieldName varchar(100) NULL,
    ColName nvarchar(100) NULL,
    ColOrder int NULL,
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

-- The two operators that an id field offers (DACommand.DSOperatorForId).
INSERT INTO GQOperator (GQOperatorId, OperatorSymbol, OperatorName, SlNo, R, T) VALUES ('#Opt1', '=', 'Equal to', 1, 0, 0)
GO
INSERT INTO GQOperator (GQOperatorId, OperatorSymbol, OperatorName, SlNo, R, T) VALUES ('#Opt2', '<>', 'Not equal to', 2, 0, 0)
GO
