-- Synchronisation status. SyncMast (010_core.sql) holds, per location, the periods (fDt to TDt) that
-- reached the head office; its row #FORBRANCH is this branch's own last push (VPN_HelperDB.getDataForHOandUpdate
-- sets its TDt to the EDT of the row sent and never adds the row, so it is here).
INSERT INTO SyncMast (SyncMastId, LocId, R, T) VALUES ('#FORBRANCH', NULL, 0, 0)
GO

-- What the head office last sent of each kind of data (DataSetType), and when (LastDt).
CREATE TABLE DataFromHO (
    DataFromHoId varchar(50) NOT NULL PRIMARY KEY,
    DataSetType nvarchar(100) NULL,
    LastDt datetime NULL,
    LocId varchar(50) NULL,
    SlNo int NULL,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    TNo varchar(30) NULL,
    EDT datetime NULL,
    CDT datetime NULL DEFAULT GETDATE(),
    PhId varchar(20) NULL
)
GO

-- The head-office link of a branch (BranchPhID) as seen from a location (PhId): when the branch last sent
-- (LastBrCDt) and last logged in at the head office and at the branch; IsDataP 1 for the main database.
CREATE TABLE VpnSync (
    VpnSyncId varchar(50) NOT NULL PRIMARY KEY,
    BranchPhID varchar(20) NULL,
    LastBrCDt datetime NULL,
    LgnDtAtHo datetime NULL,
    LgnDtAtBr datetime NULL,
    IsDataP int NULL DEFAULT 1,
    LocId varchar(50) NULL,
    SlNo int NULL,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    TNo varchar(30) NULL,
    EDT datetime NULL,
    CDT datetime NULL DEFAULT GETDATE(),
    PhId varchar(20) NULL
)
GO
