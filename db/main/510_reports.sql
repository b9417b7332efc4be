-- The day book and the report procedures: receipts and disbursements, trial balance and
-- balance sheet. Figures come from the functions of 500_balances.sql; '#ALL' or NULL for a location or
-- section means every one.

-- Prefixes that a voucher line may carry (Voucher.PrefixId), shown by name in the multi-column day book.
CREATE TABLE VoucherPreFix (
    VoucherPreFixId varchar(50) NOT NULL PRIMARY KEY,
    Name nvarchar(200) NULL,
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

-- One row per voucher line of a live bill, with what the day book shows and collapses by: the shrink types of
-- the account (AcShrinkType), of the line's head (VouchShrinkType) and of the bill (BillShrinkType), and the
-- activity of the line's contra account (DescAcActId: '#ACACTCASH' makes it a cash line). Lines on cash
-- accounts themselves are left out: the contra lines show them. LocId and SecId are the bill's.
CREATE VIEW DayBookView
AS
SELECT Voucher.Dt, Voucher.AcMastId, Voucher.AcHeadId, Voucher.AcSubId, Voucher.VoucherId, Voucher.SlNo,
    ISNULL(Voucher.Dr, 0) AS Dr, ISNULL(Voucher.Cr, 0) AS Cr, Voucher.Remark AS Remarks, Voucher.CqLeafNo,
    Billmast.BillmastId, Billmast.BillNo, Billmast.Pfix AS BillPfix, Billmast.Vcno AS BillVcNo, Billmast.Sfix AS BillSfix,
    Billmast.VcTypeId, Billmast.mid AS MId, Billmast.Un, Billmast.Uc, Billmast.AP, Billmast.LocId, Billmast.SecId, Billmast.PhId,
    ISNULL(Account.ShrinkType, 0) AS AcShrinkType, ISNULL(Head.ShrinkType, 0) AS VouchShrinkType,
    ISNULL(Billmast.ShrinkType, 0) AS BillShrinkType, DescACMast.AcActId AS DescAcActId,
    Account.Account, Account.AccountK, Account.PrintOrder, Account.Pname, Head.Pfix AS AcHeadPfix,
    VoucherBillType.Name AS BillTypePName, VoucherBillType.Pfix AS Abrivation, Narration.Narration,
    AcSub.Account AS AcNo, AcSub.ShortAc, AcSub.Pfix AS AcSubPfix, AcSub.Pzero AS AcSubPzero, AcSub.Vcno AS AcSubVcNo,
    AcSub.Sfix AS AcSubSfix, AcSub.Name, AcSub.AccountK AS NameK, AcSub.MemHdPfix, 0 AS MemNoVcNo, AcSub.MemberNo,
    PartyAll.Pfix AS PartyNoPfix, PartyAll.VcNo AS PartyNoVcno, PartyAll.Sfix AS PartyNoSfix, PartyAll.PartyNo,
    Sec.Name AS SecName, (SELECT MAX(LocSecK.NameK) FROM LocSecK WHERE LocSecK.LocSecId = Billmast.SecId AND LocSecK.R = 0) AS SecNameK
FROM Billmast
INNER JOIN Voucher ON Billmast.BillmastId = Voucher.BillmastId AND Voucher.R = 0 AND Voucher.T = 0
LEFT OUTER JOIN Account ON Voucher.AcMastId = Account.AcMastId
LEFT OUTER JOIN AcMast Head ON Voucher.AcHeadId = Head.AcMastId
LEFT OUTER JOIN DescACMast ON Voucher.DescAcMastId = DescACMast.AcMastId
LEFT OUTER JOIN VoucherBillType ON Billmast.VcTypeSubId = VoucherBillType.VoucherBillTypeId
LEFT OUTER JOIN Narration ON Billmast.BillmastId = Narration.BillmastId AND Narration.R = 0
LEFT OUTER JOIN AcSub ON Voucher.AcSubId = AcSub.AcMastId
LEFT OUTER JOIN PartyAll ON AcSub.PartyMastId = PartyAll.PartyMastId
LEFT OUTER JOIN LocSec Sec ON Billmast.SecId = Sec.LocSecId
WHERE Billmast.R = 0 AND Billmast.T = 0 AND ISNULL(Account.AcActId, '') <> '#ACACTCASH'
GO

-- The day book of a core (centralised) location: as DayBookView, but a line belongs to the location and
-- section it posts to (Voucher.LocId, SecId), so that one bill may feed the day books of several branches.
CREATE VIEW DayBookViewCore
AS
SELECT Voucher.Dt, Voucher.AcMastId, Voucher.AcHeadId, Voucher.AcSubId, Voucher.VoucherId, Voucher.SlNo,
    ISNULL(Voucher.Dr, 0) AS Dr, ISNULL(Voucher.Cr, 0) AS Cr, Voucher.Remark AS Remarks, Voucher.CqLeafNo,
    Billmast.BillmastId, Billmast.BillNo, Billmast.Pfix AS BillPfix, Billmast.Vcno AS BillVcNo, Billmast.Sfix AS BillSfix,
    Billmast.VcTypeId, Billmast.mid AS MId, Billmast.Un, Billmast.Uc, Billmast.AP, Voucher.LocId, Voucher.SecId, Billmast.PhId,
    ISNULL(Account.ShrinkType, 0) AS AcShrinkType, ISNULL(Head.ShrinkType, 0) AS VouchShrinkType,
    ISNULL(Billmast.ShrinkType, 0) AS BillShrinkType, DescACMast.AcActId AS DescAcActId,
    Account.Account, Account.AccountK, Account.PrintOrder, Account.Pname, Head.Pfix AS AcHeadPfix,
    VoucherBillType.Name AS BillTypePName, VoucherBillType.Pfix AS Abrivation, Narration.Narration,
    AcSub.Account AS AcNo, AcSub.ShortAc, AcSub.Pfix AS AcSubPfix, AcSub.Pzero AS AcSubPzero, AcSub.Vcno AS AcSubVcNo,
    AcSub.Sfix AS AcSubSfix, AcSub.Name, AcSub.AccountK AS NameK, AcSub.MemHdPfix, 0 AS MemNoVcNo, AcSub.MemberNo,
    PartyAll.Pfix AS PartyNoPfix, PartyAll.VcNo AS PartyNoVcno, PartyAll.Sfix AS PartyNoSfix, PartyAll.PartyNo,
    Sec.Name AS SecName, (SELECT MAX(LocSecK.NameK) FROM LocSecK WHERE LocSecK.LocSecId = Voucher.SecId AND LocSecK.R = 0) AS SecNameK
FROM Billmast
INNER JOIN Voucher ON Billmast.BillmastId = Voucher.BillmastId AND Voucher.R = 0 AND Voucher.T = 0
LEFT OUTER JOIN Account ON Voucher.AcMastId = Account.AcMastId
LEFT OUTER JOIN AcMast Head ON Voucher.AcHeadId = Head.AcMastId
LEFT OUTER JOIN DescACMast ON Voucher.DescAcMastId = DescACMast.AcMastId
LEFT OUTER JOIN VoucherBillType ON Billmast.VcTypeSubId = VoucherBillType.VoucherBillTypeId
LEFT OUTER JOIN Narration ON Billmast.BillmastId = Narration.BillmastId AND Narration.R = 0
LEFT OUTER JOIN AcSub ON Voucher.AcSubId = AcSub.AcMastId
LEFT OUTER JOIN PartyAll ON AcSub.PartyMastId = PartyAll.PartyMastId
LEFT OUTER JOIN LocSec Sec ON Voucher.SecId = Sec.LocSecId
WHERE Billmast.R = 0 AND Billmast.T = 0 AND ISNULL(Account.AcActId, '') <> '#ACACTCASH'
GO

-- Receipts and disbursements from @fDate through @tDate: the debits and credits of each ledger (cash accounts
-- left out) under @parentId (NULL: every group).
CREATE PROCEDURE getRandD @fDate datetime, @tDate datetime, @locId varchar(50) = NULL, @secId varchar(50) = NULL, @parentId varchar(100) = NULL
AS
BEGIN
    SELECT Account.AcMastId, Account.Account, Account.AccountK, Account.Pfix, Account.Pname, Account.AcParentId,
        Account.AcParentName, Account.AcParentNameK, Account.AcParentPrintOrder, Account.PrintOrder,
        SUM(AcSum.Dr) AS Dr, SUM(AcSum.Cr) AS Cr
    FROM Account
    INNER JOIN AcSum ON Account.AcMastId = AcSum.AcMastId
    WHERE AcSum.Dt >= @fDate AND AcSum.Dt <= @tDate AND ISNULL(Account.AcActId, '') <> '#ACACTCASH'
        AND (@locId IS NULL OR @locId = '#ALL' OR AcSum.LocId = @locId) AND (@secId IS NULL OR @secId = '#ALL' OR AcSum.SecId = @secId)
        AND (@parentId IS NULL OR Account.AcParentId = @parentId)
    GROUP BY Account.AcMastId, Account.Account, Account.AccountK, Account.Pfix, Account.Pname, Account.AcParentId,
        Account.AcParentName, Account.AcParentNameK, Account.AcParentPrintOrder, Account.PrintOrder
    HAVING SUM(AcSum.Dr) <> 0 OR SUM(AcSum.Cr) <> 0
    ORDER BY Account.AcParentPrintOrder, Account.PrintOrder, Account.Pname
END
GO

-- Receipts and disbursements with each ledger's opening and closing balance. The accounts of activity @actid
-- (the cash accounts, say) open and close the statement: IsOpCl = 1 marks them.
CREATE PROCEDURE getRandDwithOP @fDate datetime, @tDate datetime, @yearStart datetime, @locId varchar(50) = NULL,
    @secId varchar(50) = NULL, @parentId varchar(100) = NULL, @actid varchar(50) = NULL
AS
BEGIN
    SELECT AcMastId, Account, AccountK, Pfix, Pname, AcParentId, AcParentName, AcParentNameK, AcActId,
        CASE WHEN AcActId = @actid THEN 1 ELSE 0 END AS IsOpCl, OpBal, Dr, Cr, OpBal + Dr - Cr AS ClBal
    FROM (SELECT AcMastId, Account, AccountK, Pfix, Pname, AcParentId, AcParentName, AcParentNameK, AcActId,
            AcParentPrintOrder, PrintOrder,
            dbo.AcOpBal(AcMastId, @fDate, @yearStart, @locId, @secId) AS OpBal,
            dbo.AcTrade(AcMastId, @fDate, @tDate, @locId, @secId, 1) AS Dr,
            dbo.AcTrade(AcMastId, @fDate, @tDate, @locId, @secId, 2) AS Cr
        FROM Account
        WHERE Type = 2 AND R = 0 AND (@parentId IS NULL OR AcParentId = @parentId)) AS RandD
    WHERE OpBal <> 0 OR Dr <> 0 OR Cr <> 0
    ORDER BY AcParentPrintOrder, PrintOrder, Pname
END
GO

-- As getRandDwithOP, with the debits and credits from the year's start through @tDate beside the period's.
CREATE PROCEDURE getRandDOpClandFinStarttoToDt @fDate datetime, @tDate datetime, @yearStart datetime,
    @locId varchar(50) = NULL, @secId varchar(50) = NULL, @parentId varchar(100) = NULL
AS
BEGIN
    SELECT AcMastId, Account, AccountK, Pfix, Pname, AcParentId, AcParentName, AcParentNameK, AcActId,
        OpBal, Dr, Cr, OpBal + Dr - Cr AS ClBal, YrDr, YrCr
    FROM (SELECT AcMastId, Account, AccountK, Pfix, Pname, AcParentId, AcParentName, AcParentNameK, AcActId,
            AcParentPrintOrder, PrintOrder,
            dbo.AcOpBal(AcMastId, @fDate, @yearStart, @locId, @secId) AS OpBal,
            dbo.AcTrade(AcMastId, @fDate, @tDate, @locId, @secId, 1) AS Dr,
            dbo.AcTrade(AcMastId, @fDate, @tDate, @locId, @secId, 2) AS Cr,
            dbo.AcTrade(AcMastId, @yearStart, @tDate, @locId, @secId, 1) AS YrDr,
            dbo.AcTrade(AcMastId, @yearStart, @tDate, @locId, @secId, 2) AS YrCr
        FROM Account
        WHERE Type = 2 AND R = 0 AND (@parentId IS NULL OR AcParentId = @parentId)) AS RandD
    WHERE OpBal <> 0 OR Dr <> 0 OR Cr <> 0 OR YrDr <> 0 OR YrCr <> 0
    ORDER BY AcParentPrintOrder, PrintOrder, Pname
END
GO

-- Receipts and disbursements of the accounts that post under the head @acmastid (linked accounts), each with
-- its opening and closing balance.
CREATE PROCEDURE getRandDwithOPByLinkAc @acmastid varchar(100), @fDt datetime, @tDt datetime, @locId varchar(50) = NULL,
    @secId varchar(50) = NULL, @yearStart datetime
AS
BEGIN
    SELECT AcMastId, Account, AccountK, Pfix, Pname, OpBal, Dr, Cr, OpBal + Dr - Cr AS ClBal
    FROM (SELECT Account.AcMastId, Account.Account, Account.AccountK, Account.Pfix, Account.Pname, Account.PrintOrder,
            dbo.AcOpBal(Account.AcMastId, @fDt, @yearStart, @locId, @secId) AS OpBal,
            dbo.AcTrade(Account.AcMastId, @fDt, @tDt, @locId, @secId, 1) AS Dr,
            dbo.AcTrade(Account.AcMastId, @fDt, @tDt, @locId, @secId, 2) AS Cr
        FROM Account
        WHERE Account.AcMastId IN (SELECT AcMastId FROM Voucher WHERE AcHeadId = @acmastid AND R = 0 AND T = 0)) AS LinkRandD
    WHERE OpBal <> 0 OR Dr <> 0 OR Cr <> 0
    ORDER BY PrintOrder, Pname
END
GO

-- Trial balance on @tDate: each ledger's closing balance, in the Dr column when debit, the Cr column when credit.
CREATE PROCEDURE getTrialBalance @tDate datetime, @yearStart datetime, @locId varchar(50) = '#ALL', @secId varchar(50) = '#ALL'
AS
BEGIN
    SELECT AcMastId, Account, AccountK, Pfix, Pname, AcParentId, AcParentName, AcParentNameK, BalSheet,
        CASE WHEN Bal > 0 THEN Bal ELSE 0 END AS Dr, CASE WHEN Bal < 0 THEN -Bal ELSE 0 END AS Cr
    FROM (SELECT AcMastId, Account, AccountK, Pfix, Pname, AcParentId, AcParentName, AcParentNameK, BalSheet,
            AcParentPrintOrder, PrintOrder, dbo.AcClBal(AcMastId, @tDate, @yearStart, @locId, @secId) AS Bal
        FROM Account
        WHERE Type = 2 AND R = 0) AS TB
    WHERE Bal <> 0
    ORDER BY AcParentPrintOrder, PrintOrder, Pname
END
GO

-- Balance sheet on @tDate for the year that starts on @fDate: the closing balance of each balance-sheet ledger
-- (first table) and the year's net result of the trading and profit-and-loss ledgers so far (second table,
-- Dr - Cr: a loss when above nought). The two add up to nought.
CREATE PROCEDURE GetBalanceSheet @fDate datetime, @tDate datetime, @locId varchar(50) = NULL, @secId varchar(50) = NULL
AS
BEGIN
    SELECT AcMastId, Account, AccountK, Pfix, Pname, AcParentId, AcParentName, AcParentNameK, AcSuperId, Bal
    FROM (SELECT AcMastId, Account, AccountK, Pfix, Pname, AcParentId, AcParentName, AcParentNameK, AcSuperId,
            AcParentPrintOrder, PrintOrder, dbo.AcClBal(AcMastId, @tDate, @fDate, @locId, @secId) AS Bal
        FROM Account
        WHERE Type = 2 AND R = 0 AND BalSheet = 1) AS BS
    WHERE Bal <> 0
    ORDER BY AcParentPrintOrder, PrintOrder, Pname

    SELECT ISNULL(SUM(dbo.AcTrade(AcMastId, @fDate, @tDate, @locId, @secId, 0)), 0) AS NetBal
    FROM Account
    WHERE Type = 2 AND R = 0 AND ISNULL(BalSheet, 0) <> 1
END
GO
