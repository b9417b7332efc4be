-- The company's second database (<db>_P, or the company database itself where
-- Settings.softwareInfo.IsPDataInSameDB is 1): the audit trail and its head-office queue.

-- The before-image of every modified or deleted master, as the DataSet's XML.
CREATE TABLE BackLog (
    BackLogId varchar(50) NOT NULL PRIMARY KEY,
    FactId varchar(50) NULL,
    FactTblName varchar(100) NULL,
    xmlDs nvarchar(max) NULL,
    LogDesc nvarchar(500) NULL,
    LogFlag int NULL DEFAULT 0,
    BID varchar(50) NULL,
    LocId varchar(50) NULL,
    MId varchar(50) NULL,
    uid varchar(50) NULL,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    TNo varchar(30) NULL,
    EDT datetime NULL,
    CDT datetime NULL DEFAULT GETDATE(),
    PhId varchar(20) NULL
)
GO

CREATE TABLE DataPForHO (
    DataPForHoId varchar(50) NOT NULL PRIMARY KEY,
    SeqNo bigint NULL,
    FactTable varchar(100) NULL,
    FactTableId varchar(50) NULL,
    FactCode varchar(50) NULL,
    FactEdt datetime NULL,
    IsNewData int NULL,
    IsSync int NOT NULL DEFAULT 0,
    ByteData varbinary(max) NULL,
    LocId varchar(50) NULL,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    TNo varchar(30) NULL,
    EDT datetime NULL,
    CDT datetime NULL DEFAULT GETDATE(),
    PhId varchar(20) NULL
)
GO
