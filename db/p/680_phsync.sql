-- The synchronisation periods of each location's second database (the _P side of SyncMast):
-- IntegStatusDB.getIntegrationStatus_P_ByCondi joins it to the company database's LocSec.
CREATE TABLE PhSyncMast (
    PhSyncMastId varchar(50) NOT NULL PRIMARY KEY,
    LocId varchar(50) NULL,
    fDt datetime NULL,
    TDt datetime NULL,
    IsViaVPN int NULL DEFAULT 0,
    SlNo int NULL,
    R int NOT NULL DEFAULT 0,
    T int NOT NULL DEFAULT 0,
    TNo varchar(30) NULL,
    EDT datetime NULL,
    CDT datetime NULL DEFAULT GETDATE(),
    PhId varchar(20) NULL
)
GO
