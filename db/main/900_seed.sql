-- The plainest rows that the code needs to run: one company, one location with one section (the head
-- office, with its name in the default language), the numbering rows of Control, the head-office sync setting
-- (#CM644, off) and the data send path (#CM763). The company's active head is the head-office location.
INSERT INTO Company (CompanyId, CompanyName, ActivePhid, MajorVer, ScriptVer, VersionDt, sendTno, LastSendTNo, R, T, EDT)
VALUES ('#COMPANY', 'Company', '#LOC1', '1.0', '1', '2026-04-01', '000000000000', '000000000000', 0, 0, '2026-04-01')
GO

INSERT INTO LocSec (LocSecId, Name, BrPfix, LocId, AcActId, IsLoc, IsSec, IsHO, IsCore, YearStartDt, YearEndDt, BookBeginDT, R, T)
VALUES ('#LOC1', 'Head Office', 'HO', '#LOC1', '#HOAC', 1, 0, 1, 1, '2026-04-01', '2027-03-31', '2026-04-01', 0, 0)
GO

INSERT INTO LocSec (LocSecId, Name, BrPfix, LocId, AcActId, IsLoc, IsSec, IsHO, IsCore, YearStartDt, YearEndDt, R, T)
VALUES ('#SEC1', 'Main Section', 'HO', '#LOC1', '#HOAC', 0, 1, 1, 1, '2026-04-01', '2027-03-31', 0, 0)
GO

INSERT INTO LocSecK (LocSecKId, LocSecId, Lang, NameK, LocId, R, T) VALUES ('#LOC1K', '#LOC1', '', 'Head Office', '#LOC1', 0, 0)
GO
INSERT INTO LocSecK (LocSecKId, LocSecId, Lang, NameK, LocId, R, T) VALUES ('#SEC1K', '#SEC1', '', 'Main Section', '#LOC1', 0, 0)
GO

INSERT INTO Control (ControlID, TableName, tblPrefix, LastNo) VALUES ('TNO', 'TNO', '', 0)
GO
INSERT INTO Control (ControlID, TableName, tblPrefix, LastNo) VALUES ('LOCKTRAN', 'LOCKTRAN', '', 0)
GO

INSERT INTO ConfigMast (ConfigMastID, ConfigName, ValueType, NumValue, R, T)
VALUES ('#CM644', 'Send data to head office', 'N', 0, 0, 0)
GO
INSERT INTO ConfigMast (ConfigMastID, ConfigName, ValueType, R, T)
VALUES ('#CM763', 'Data send path', 'C', 0, 0)
GO
