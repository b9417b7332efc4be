-- Head office to branches: DataForBR holds a DataSet (XML bytes) to distribute, DataForBRDet one row
-- per receiving location with its sync flag. (Branch to head office is DataForHO in 010_core.sql.)
IF OBJECT_ID('DataForBR') IS NULL
CREATE TABLE DataForBR (
    DataForBrId varchar(50) NOT NULL PRIMARY KEY,
    SeqNo bigint NULL,
    NotifyID varchar(50) NULL,
    FactTable varchar(100) NULL,
    FactTableId varchar(50) NULL,
    FactEdt datetime NULL,
    ByteData varbinary(max) NULL,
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

IF OBJECT_ID('DataForBRDet') IS NULL
CREATE TABLE DataForBRDet (
    DataForBRDetID varchar(60) NOT NULL PRIMARY KEY,
    DataForBrId varchar(50) NULL,
    DistLocId varchar(50) NULL,
    IsSync int NOT NULL DEFAULT 0,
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
