-- Balances of accounts: the summaries that the reports read, the year-end carry-forward and the
-- balance functions. A balance is debit less credit (Dr - Cr) of the live voucher lines (R = 0, T = 0).
-- A balance-sheet account (AcMast.BalSheet = 1) carries its balance from year to year; a trading (2) or
-- profit-and-loss (3) account starts each year at nought. The year's net result is carried to the profit-
-- and-loss account (#ACMASPANDLAC) by a Ywise row dated the last day of that year (credit: a profit), and it
-- counts from the next year on. '#ALL' (or NULL) for a location or section means every one.

-- The carry-forward of a year's result: one row per location (and section) and year end.
CREATE TABLE Ywise (
    ywiseId varchar(50) NOT NULL PRIMARY KEY,
    AcMastId varchar(100) NULL,
    Dt datetime NULL,
    Dr decimal(18, 2) NULL DEFAULT 0,
    Cr decimal(18, 2) NULL DEFAULT 0,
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

-- Day-wise totals of an account per location and section.
CREATE VIEW AcSum
AS
SELECT AcMastId, Dt, LocId, SecId, SUM(ISNULL(Dr, 0)) AS Dr, SUM(ISNULL(Cr, 0)) AS Cr,
    SUM(ISNULL(Dr, 0)) - SUM(ISNULL(Cr, 0)) AS Bal, T
FROM Voucher
WHERE R = 0 AND T = 0
GROUP BY AcMastId, Dt, LocId, SecId, T
GO

-- Day-wise totals of an account, its head and sub-account per location and section.
CREATE VIEW AcSubSum
AS
SELECT AcMastId, AcHeadId, AcSubId, Dt, LocId, SecId, SUM(ISNULL(Dr, 0)) AS Dr, SUM(ISNULL(Cr, 0)) AS Cr,
    SUM(ISNULL(Dr, 0)) - SUM(ISNULL(Cr, 0)) AS Bal
FROM Voucher
WHERE R = 0 AND T = 0
GROUP BY AcMastId, AcHeadId, AcSubId, Dt, LocId, SecId
GO

-- Day-wise totals of the accounts posted under a head.
CREATE VIEW Trig_DayAc
AS
SELECT AcMastId, AcHeadId, Dt, LocId, SecId, SUM(ISNULL(Dr, 0)) AS Dr, SUM(ISNULL(Cr, 0)) AS Cr
FROM Voucher
WHERE R = 0 AND T = 0
GROUP BY AcMastId, AcHeadId, Dt, LocId, SecId
GO

-- Year-wise totals of an account per location: YearStartYr is the calendar year in which the location's
-- financial year (starting in the month of LocSec.YearStartDt) begins; LastEdt the last entry time.
CREATE VIEW Trig_CurAc
AS
SELECT Voucher.LocId, Voucher.AcMastId,
    CASE WHEN MONTH(Voucher.Dt) >= MONTH(LocSec.YearStartDt) THEN YEAR(Voucher.Dt) ELSE YEAR(Voucher.Dt) - 1 END AS YearStartYr,
    SUM(ISNULL(Voucher.Dr, 0)) AS Dr, SUM(ISNULL(Voucher.Cr, 0)) AS Cr, MAX(Voucher.EDT) AS LastEdt
FROM Voucher
INNER JOIN LocSec ON Voucher.LocId = LocSec.LocSecId
WHERE Voucher.R = 0 AND Voucher.T = 0
GROUP BY Voucher.LocId, Voucher.AcMastId,
    CASE WHEN MONTH(Voucher.Dt) >= MONTH(LocSec.YearStartDt) THEN YEAR(Voucher.Dt) ELSE YEAR(Voucher.Dt) - 1 END
GO

-- Debit total of an account before @fromDt: since the book began for a balance-sheet account (with the
-- results carried to it before @yearStart), since @yearStart for the others.
CREATE FUNCTION AcOpDr (@acMastId varchar(100), @fromDt datetime, @yearStart datetime, @locId varchar(50), @secId varchar(50))
RETURNS decimal(18, 2)
AS
BEGIN
    DECLARE @balSheet int, @amt decimal(18, 2), @carried decimal(18, 2)
    SELECT @balSheet = ISNULL(BalSheet, 0) FROM AcMast WHERE AcMastId = @acMastId
    SELECT @amt = ISNULL(SUM(Dr), 0) FROM Voucher
    WHERE AcMastId = @acMastId AND R = 0 AND T = 0 AND Dt < @fromDt AND (@balSheet = 1 OR Dt >= @yearStart)
        AND (@locId IS NULL OR @locId = '#ALL' OR LocId = @locId) AND (@secId IS NULL OR @secId = '#ALL' OR SecId = @secId)
    SELECT @carried = ISNULL(SUM(Dr), 0) FROM Ywise
    WHERE AcMastId = @acMastId AND R = 0 AND T = 0 AND Dt < @yearStart AND @balSheet = 1
        AND (@locId IS NULL OR @locId = '#ALL' OR LocId = @locId) AND (@secId IS NULL OR @secId = '#ALL' OR SecId = @secId)
    RETURN @amt + @carried
END
GO

-- Credit total of an account before @fromDt (as AcOpDr).
CREATE FUNCTION AcOpCr (@acMastId varchar(100), @fromDt datetime, @yearStart datetime, @locId varchar(50), @secId varchar(50))
RETURNS decimal(18, 2)
AS
BEGIN
    DECLARE @balSheet int, @amt decimal(18, 2), @carried decimal(18, 2)
    SELECT @balSheet = ISNULL(BalSheet, 0) FROM AcMast WHERE AcMastId = @acMastId
    SELECT @amt = ISNULL(SUM(Cr), 0) FROM Voucher
    WHERE AcMastId = @acMastId AND R = 0 AND T = 0 AND Dt < @fromDt AND (@balSheet = 1 OR Dt >= @yearStart)
        AND (@locId IS NULL OR @locId = '#ALL' OR LocId = @locId) AND (@secId IS NULL OR @secId = '#ALL' OR SecId = @secId)
    SELECT @carried = ISNULL(SUM(Cr), 0) FROM Ywise
    WHERE AcMastId = @acMastId AND R = 0 AND T = 0 AND Dt < @yearStart AND @balSheet = 1
        AND (@locId IS NULL OR @locId = '#ALL' OR LocId = @locId) AND (@secId IS NULL OR @secId = '#ALL' OR SecId = @secId)
    RETURN @amt + @carried
END
GO

-- Opening balance of an account on @fromDt (the day's own lines not included).
CREATE FUNCTION AcOpBal (@acMastId varchar(100), @fromDt datetime, @yearStart datetime, @locId varchar(50), @secId varchar(50))
RETURNS decimal(18, 2)
AS
BEGIN
    RETURN dbo.AcOpDr(@acMastId, @fromDt, @yearStart, @locId, @secId) - dbo.AcOpCr(@acMastId, @fromDt, @yearStart, @locId, @secId)
END
GO

-- Closing balance of an account on @asOnDt (the day's own lines included).
CREATE FUNCTION AcClBal (@acMastId varchar(100), @asOnDt datetime, @yearStart datetime, @locId varchar(50), @secId varchar(50))
RETURNS decimal(18, 2)
AS
BEGIN
    DECLARE @balSheet int, @amt decimal(18, 2), @carried decimal(18, 2)
    SELECT @balSheet = ISNULL(BalSheet, 0) FROM AcMast WHERE AcMastId = @acMastId
    SELECT @amt = ISNULL(SUM(Dr), 0) - ISNULL(SUM(Cr), 0) FROM Voucher
    WHERE AcMastId = @acMastId AND R = 0 AND T = 0 AND Dt <= @asOnDt AND (@balSheet = 1 OR Dt >= @yearStart)
        AND (@locId IS NULL OR @locId = '#ALL' OR LocId = @locId) AND (@secId IS NULL OR @secId = '#ALL' OR SecId = @secId)
    SELECT @carried = ISNULL(SUM(Dr), 0) - ISNULL(SUM(Cr), 0) FROM Ywise
    WHERE AcMastId = @acMastId AND R = 0 AND T = 0 AND Dt < @yearStart AND @balSheet = 1
        AND (@locId IS NULL OR @locId = '#ALL' OR LocId = @locId) AND (@secId IS NULL OR @secId = '#ALL' OR SecId = @secId)
    RETURN @amt + @carried
END
GO

-- Closing balance of an account or of a group (all the accounts under it, through AcList).
CREATE FUNCTION ACBAL (@acMastId varchar(100), @asOnDt datetime, @yearStart datetime, @locId varchar(50), @secId varchar(50))
RETURNS decimal(18, 2)
AS
BEGIN
    DECLARE @bal decimal(18, 2)
    SELECT @bal = ISNULL(SUM(dbo.AcClBal(AcMastId, @asOnDt, @yearStart, @locId, @secId)), 0) FROM AcMast
    WHERE R = 0 AND Type = 2 AND (AcMastId = @acMastId OR AcMastId IN (SELECT AcMastId FROM AcList WHERE AcParentId = @acMastId AND R = 0))
    RETURN @bal
END
GO

-- Turnover of an account from @fromDt through @toDt: @mode 0 the balance (Dr - Cr), 1 the debits, 2 the credits.
CREATE FUNCTION AcTrade (@acMastId varchar(100), @fromDt datetime, @toDt datetime, @locId varchar(50), @secId varchar(50), @mode int)
RETURNS decimal(18, 2)
AS
BEGIN
    DECLARE @dr decimal(18, 2), @cr decimal(18, 2)
    SELECT @dr = ISNULL(SUM(Dr), 0), @cr = ISNULL(SUM(Cr), 0) FROM Voucher
    WHERE AcMastId = @acMastId AND R = 0 AND T = 0 AND Dt >= @fromDt AND Dt <= @toDt
        AND (@locId IS NULL OR @locId = '#ALL' OR LocId = @locId) AND (@secId IS NULL OR @secId = '#ALL' OR SecId = @secId)
    RETURN CASE @mode WHEN 1 THEN @dr WHEN 2 THEN @cr ELSE @dr - @cr END
END
GO

CREATE FUNCTION DrBal (@acMastId varchar(100), @fromDt datetime, @toDt datetime, @locId varchar(50), @secId varchar(50))
RETURNS decimal(18, 2)
AS
BEGIN
    RETURN dbo.AcTrade(@acMastId, @fromDt, @toDt, @locId, @secId, 1)
END
GO

CREATE FUNCTION CrBal (@acMastId varchar(100), @fromDt datetime, @toDt datetime, @locId varchar(50), @secId varchar(50))
RETURNS decimal(18, 2)
AS
BEGIN
    RETURN dbo.AcTrade(@acMastId, @fromDt, @toDt, @locId, @secId, 2)
END
GO

-- Number of voucher lines of an account through @toDt.
CREATE FUNCTION RecCount (@acMastId varchar(100), @toDt datetime, @locId varchar(50), @secId varchar(50))
RETURNS int
AS
BEGIN
    DECLARE @n int
    SELECT @n = COUNT(*) FROM Voucher
    WHERE AcMastId = @acMastId AND R = 0 AND T = 0 AND Dt <= @toDt
        AND (@locId IS NULL OR @locId = '#ALL' OR LocId = @locId) AND (@secId IS NULL OR @secId = '#ALL' OR SecId = @secId)
    RETURN @n
END
GO

-- Closing balance of a sub-account on @asOnDt under its head (@acParentId, the account its lines post to).
CREATE FUNCTION SubAcClBal (@acSubId varchar(100), @acParentId varchar(100), @asOnDt datetime, @yearStart datetime, @locId varchar(50), @secId varchar(50))
RETURNS decimal(18, 2)
AS
BEGIN
    DECLARE @balSheet int, @amt decimal(18, 2)
    SELECT @balSheet = ISNULL(BalSheet, 0) FROM AcMast WHERE AcMastId = @acParentId
    SELECT @amt = ISNULL(SUM(Dr), 0) - ISNULL(SUM(Cr), 0) FROM Voucher
    WHERE AcSubId = @acSubId AND AcMastId = @acParentId AND R = 0 AND T = 0 AND Dt <= @asOnDt AND (@balSheet = 1 OR Dt >= @yearStart)
        AND (@locId IS NULL OR @locId = '#ALL' OR LocId = @locId) AND (@secId IS NULL OR @secId = '#ALL' OR SecId = @secId)
    RETURN @amt
END
GO

-- Opening balance of a sub-account on @fromDt (the day's own lines not included).
CREATE FUNCTION SubAcOpBal (@acSubId varchar(100), @acParentId varchar(100), @fromDt datetime, @yearStart datetime, @locId varchar(50), @secId varchar(50))
RETURNS decimal(18, 2)
AS
BEGIN
    DECLARE @balSheet int, @amt decimal(18, 2)
    SELECT @balSheet = ISNULL(BalSheet, 0) FROM AcMast WHERE AcMastId = @acParentId
    SELECT @amt = ISNULL(SUM(Dr), 0) - ISNULL(SUM(Cr), 0) FROM Voucher
    WHERE AcSubId = @acSubId AND AcMastId = @acParentId AND R = 0 AND T = 0 AND Dt < @fromDt AND (@balSheet = 1 OR Dt >= @yearStart)
        AND (@locId IS NULL OR @locId = '#ALL' OR LocId = @locId) AND (@secId IS NULL OR @secId = '#ALL' OR SecId = @secId)
    RETURN @amt
END
GO

-- Closing balance on @asOnDt of the lines that an account posts to a sub-account of another head (linked).
CREATE FUNCTION LinkedSubAcClBal (@acMastId varchar(100), @acHeadId varchar(100), @acSubId varchar(100), @asOnDt datetime, @yearStart datetime, @locId varchar(50), @secId varchar(50))
RETURNS decimal(18, 2)
AS
BEGIN
    DECLARE @balSheet int, @amt decimal(18, 2)
    SELECT @balSheet = ISNULL(BalSheet, 0) FROM AcMast WHERE AcMastId = @acMastId
    SELECT @amt = ISNULL(SUM(Dr), 0) - ISNULL(SUM(Cr), 0) FROM Voucher
    WHERE AcMastId = @acMastId AND AcHeadId = @acHeadId AND AcSubId = @acSubId AND R = 0 AND T = 0 AND Dt <= @asOnDt
        AND (@balSheet = 1 OR Dt >= @yearStart)
        AND (@locId IS NULL OR @locId = '#ALL' OR LocId = @locId) AND (@secId IS NULL OR @secId = '#ALL' OR SecId = @secId)
    RETURN @amt
END
GO

-- The last day on or before @dt that a sub-account was credited (a receipt); NULL when never.
CREATE FUNCTION getLastCrVoucherDt (@acSubId varchar(100), @dt datetime, @locId varchar(50), @secId varchar(50))
RETURNS datetime
AS
BEGIN
    DECLARE @last datetime
    SELECT @last = MAX(Dt) FROM Voucher
    WHERE AcSubId = @acSubId AND R = 0 AND T = 0 AND ISNULL(Cr, 0) <> 0 AND Dt <= @dt
        AND (@locId IS NULL OR @locId = '#ALL' OR LocId = @locId) AND (@secId IS NULL OR @secId = '#ALL' OR SecId = @secId)
    RETURN @last
END
GO
