-- The plainest rows that the code needs to run: one company, one location with one section (the head
-- office), the numbering rows of Control, and the head-office sync setting (#CM644, off).
INSERT INTO Company (CompanyId, CompanyName, ActivePhid, sendTno, LastSendTNo, R, T)
VALUES ('#COMPANY', 'Company', '01', '000000000000', '000000000000', 0, 0)
GO

INSERT INTO LocSec (LocSecId, Name, BrPfix, LocId, AcActId, IsLoc, IsSec, IsHO, IsCore, YearStartDt, YearEndDt, R, T)
VALUES ('#LOC1', 'Head Office', 'HO', '#LOC1', '#HOAC', 1, 0, 1, 1, '2026-04-01', '2027-03-31', 0, 0)
GO

INSERT INTO LocSec (LocSecId, Name, BrPfix, LocId, AcActId, IsLoc, IsSec, IsHO, IsCore, YearStartDt, YearEndDt, R, T)
VALUES ('#SEC1', 'Main Section', 'HO', '#LOC1', '#HOAC', 0, 1, 1, 1, '2026-04-01', '2027-03-31', 0, 0)
GO

INSERT INTO Control (ControlID, TableName, tblPrefix, LastNo) VALUES ('TNO', 'TNO', '', 0)
GO
INSERT INTO Control (ControlID, TableName, tblPrefix, LastNo) VALUES ('LOCKTRAN', 'LOCKTRAN', '', 0)
GO

INSERT INTO ConfigMast (ConfigMastID, ConfigName, ValueType, NumValue, R, T)
VALUES ('#CM644', 'Send data to head office', 'N', 0, 0, 0)
GO
