using System;
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>
    /// Financial reports and balances (jobs 65-76). One set of books is posted once through AccountDB, BillSetDB,
    /// NomastDB, VoucherDB and FinalAcDB in a section of its own, so that every figure below is worked out by hand
    /// from these bills (year from 2026-04-01; L = #LOC1):
    ///   2026-03-15 Cash Dr 1000 / Capital Cr 1000        2026-03-20 Cash Dr 200 / Sales Cr 200 (last year's sale)
    ///   2026-04-05 Cash Dr 500 / Sales Cr 500            2026-04-10 Rent Dr 120 / Cash Cr 120
    ///   2026-04-12 Debtors(Sub) Dr 300 / Sales Cr 300    2026-04-20 Bank Dr 100 / Debtors(Sub) Cr 100
    ///   2026-04-25 Rent Dr 999 / Cash Cr 999, deleted    Ywise 2026-03-31: last year's profit 200 to #ACMASPANDLAC
    /// </summary>
    [Collection("db")]
    public class FinancialReportTests
    {
        /// <summary>
        /// PL is a fixed id, unlike the accounts made with Unique, so it can already exist in the
        /// database.
        /// </summary>
        private const string Loc = "#LOC1", YearStart = "2026-04-01", PL = "#ACMASPANDLAC";

        /// <summary>
        /// Static because xUnit makes a new instance for each test; the first test to run posts the
        /// books and the rest reuse them.
        /// </summary>
        private static Books books;

        public FinancialReportTests(StandIn standIn)
        {
            StandIn.LogIn();
            if (books == null)
                books = new Books();
        }

        /// <summary>
        /// Eight hex digits of a Guid keep names and ids apart between runs on the same database.
        /// </summary>
        private static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// pairs alternate column name and value, and a null value is stored as DBNull. SlNo
        /// numbers the rows 1, 2, 3 in the order they are added to the table.
        /// </summary>
        private static DataRow Add(DataSet ds, string table, params object[] pairs)
        {
            DataRow row = ds.Tables[table].NewRow();
            row["LocId"] = Loc;
            row["uid"] = Settings.userInfo.userId;
            row["R"] = 0;
            row["T"] = 0;
            row["SlNo"] = ds.Tables[table].Rows.Count + 1;
            for (int i = 0; i < pairs.Length; i += 2)
                row[(string)pairs[i]] = pairs[i + 1] ?? DBNull.Value;
            ds.Tables[table].Rows.Add(row);
            return row;
        }

        private static string Id(string table)
        {
            return new ControlDB().NewPrimaryId(table);
        }

        /// <summary>The books of these tests: accounts, a series, a bill type and the bills of the summary above.</summary>
        private sealed class Books
        {
            /// <summary>
            /// Field initialisers run before the constructor body, so Sec and User already hold new
            /// ids when the rows below are built.
            /// </summary>
            public readonly string Sec = Unique("#S"), User = Id("AppUser"), Group, Cash, Bank, Capital, Sales, Rent, Debtors, Sub, Series, BillType, Cancelled;

            public Books()
            {
                UserDS user = new UserDS();
                Add(user, "AppUser", "AppUserID", User, "AppUserName", Unique("cashier"), "PrintOrder", 1, "TNo", TranDB.getTranNo());
                Add(user, "LogMast", "LogMastId", Id("LogMast"), "FactTableId", User, "FactTblName", "AppUser");
                new UserDB().post(user, EntryEnum.New);
                LocDS sec = new LocDS();
                Add(sec, "locSec", "LocSecId", Sec, "Name", "Books section", "BrPfix", "BK", "AcActId", "#HOAC", "IsLoc", 0, "IsSec", 1, "IsCore", 1,
                    "YearStartDt", new DateTime(2026, 4, 1), "YearEndDt", new DateTime(2027, 3, 31), "EDT", DateTime.Now, "TNo", TranDB.getTranNo());
                Add(sec, "LocSecK", "LocSecKId", Sec + "K", "LocSecId", Sec, "Lang", string.Empty, "NameK", "Books K");
                Add(sec, "LogMast", "LogMastId", Id("LogMast"), "FactTableId", Sec, "FactTblName", "LocSec");
                new LocDB().post(sec, EntryEnum.New);
                // Group is still null here, so the group account becomes its own AcSuperId; every
                // later account gets Group.
                Group = Account(Unique("Books "), 1, "#ROOT", 1, null);
                Cash = Account(Unique("Cash "), 2, Group, 1, "#ACACTCASH");
                Bank = Account(Unique("Bank "), 2, Group, 1, "#ACACTBANK");
                Capital = Account(Unique("Capital "), 2, Group, 1, null);
                Sales = Account(Unique("Sales "), 2, Group, 2, null);
                Rent = Account(Unique("Rent "), 2, Group, 3, null);
                Debtors = Account(Unique("Debtors "), 2, Group, 1, null);
                Sub = Account(Unique("Sub "), 3, Debtors, 1, null);
                // The account is made only when missing, since the fixed id PL may be on file from
                // another run.
                if (!new AccountDB().isAcmastId(PL))
                    Account("Profit and loss", 2, Group, 1, "#ACACTPL", PL);
                Series = NewSeries();
                BillType = NewBillType();
                // Each bill balances: the first line debits an account and the second credits its
                // contra with the same amount given as a negative.
                Bill(new DateTime(2026, 3, 15), Cash, null, Capital, 1000m, Capital, null, Cash, -1000m);
                Bill(new DateTime(2026, 3, 20), Cash, null, Sales, 200m, Sales, null, Cash, -200m);
                Bill(new DateTime(2026, 4, 5), Cash, null, Sales, 500m, Sales, null, Cash, -500m);
                Bill(new DateTime(2026, 4, 10), Rent, null, Cash, 120m, Cash, null, Rent, -120m);
                Bill(new DateTime(2026, 4, 12), Debtors, Sub, Sales, 300m, Sales, null, Debtors, -300m);
                Bill(new DateTime(2026, 4, 20), Bank, null, Debtors, 100m, Debtors, Sub, Bank, -100m);
                // This 999 bill is posted and then deleted, so every figure below must leave it
                // out.
                Cancelled = Bill(new DateTime(2026, 4, 25), Rent, null, Cash, 999m, Cash, null, Rent, -999m);
                VoucherDS ds = new VoucherDS();
                new VoucherDB().fillByID(ds, Cancelled);
                // Rows still in the Added state are dropped, so only stored rows take part in the
                // delete; the stored ones are marked R = 5 first.
                foreach (DataTable table in ds.Tables)
                    foreach (DataRow row in table.Select())
                        if (row.RowState == DataRowState.Added) table.Rows.Remove(row); else row["R"] = 5;
                TransactionTests.Post(ds, EntryEnum.Delete);
                DataSet ywise = new FinalAcDB().getYwiseEmptyDS();
                // Last year's profit of 200, from the 2026-03-20 sale, is put to the
                // profit-and-loss account on the last day of that year.
                Add(ywise, "ywise", "ywiseId", Id("Ywise"), "AcMastId", PL, "Dt", new DateTime(2026, 3, 31), "Dr", 0m, "Cr", 200m, "SecId", Sec);
                Assert.True(new FinalAcDB().post(ywise, EntryEnum.New));
            }

            public string Account(string name, int type, string parent, int balSheet, string actId, string id = null, int linkSub = 0, string vatClassId = null)
            {
                AccountDS ds = new AccountDS();
                id = id ?? Id("AcMast");
                string tno = TranDB.getTranNo();
                // Pfix is the first two letters of the name, for example De for a Debtors account.
                Add(ds, "AcMast", "AcMastId", id, "Account", name, "Name", name, "Type", type, "AcParentId", parent, "AcSuperId", Group ?? id,
                    "AcActId", actId ?? "#ACACTGENERAL", "BalSheet", balSheet, "Pfix", name.Substring(0, 2), "Pname", name, "PrintOrder", 1, "TNo", tno,
                    "LinkSub", linkSub, "vatClassId", vatClassId);
                Add(ds, "AcHdExtra", "AcHdExtraID", "x", "AcMastId", id, "TNo", tno);
                Add(ds, "P20AcHdExtra", "P20AcHdExtraID", "x", "AcMastId", id, "TNo", tno);
                Add(ds, "LogMast", "LogMastId", Id("LogMast"), "FactTableId", id, "FactTblName", "AcMast", "TNo", tno);
                Assert.True(new AccountDB().post(ds, EntryEnum.New));
                return id;
            }

            private static string NewSeries()
            {
                NomastDS ds = new NomastDS();
                string id = Id("NoMast");
                Add(ds, "NoMast", "NoMastId", id, "Name", Unique("Series "), "Abrv", "BK", "NoGenCode", "#NG", "BrPrefixType", 0, "TNo", TranDB.getTranNo());
                Add(ds, "NoConfig", "NoConfigId", Id("NoConfig"), "NoMastId", id, "Dt", new DateTime(2026, 4, 1), "PrdTypeId", "#NR", "Pfix", "BK",
                    "Sfix", "", "NoEntryType", 0, "ChkDupli", 0, "EnablePfix", 0);
                Add(ds, "LogMast", "LogMastId", Id("LogMast"), "FactTableId", id, "FactTblName", "NoMast");
                Assert.True(new NomastDB().post(ds, EntryEnum.New));
                return id;
            }

            private static string NewBillType()
            {
                BillSetDS ds = new BillSetDS();
                string id = Id("AllMast");
                Add(ds, "Allmast", "AllMastId", id, "Name", Unique("Journal "), "EntityId", "#BILLTYPE", "AllParentId", "#ROOT", "Pfix", "JV", "Type", 2);
                Add(ds, "BillTypeSet", "BillTypeSetId", Unique("BTS"), "AllMastId", id);
                Add(ds, "LogMast", "LogMastId", Id("LogMast"), "FactTableId", id, "FactTblName", "Allmast");
                Assert.True(new BillSetDB().post(ds, EntryEnum.New));
                return id;
            }

            /// <summary>Posts a bill; each line is account (or account and head), sub-account, contra account and amount (debit above nought).</summary>
            public string Bill(DateTime dt, params object[] lines)
            {
                VoucherDS ds = new VoucherDS();
                string id = Id("Billmast"), tno = TranDB.getTranNo();
                // The bill's AcMastId is the first line's account. When that line is a string[] of
                // account and head, its first item is taken.
                Add(ds, "Billmast", "BillmastId", id, "BillNo", Unique("BK"), "Pfix", "BK", "Vcno", 1, "NoMastId", Series, "NoEntryType", 0, "Dt", dt,
                    "VcTypeId", "#3", "VcTypeSubId", BillType, "AcMastId", (lines[0] as string[])?[0] ?? lines[0], "SecId", Sec, "Un", "admin", "AID", User, "ShrinkType", 0, "TNo", tno);
                ds.Tables["Billmast"].Rows[0]["uid"] = User;
                // Lines come in fours: account or {account, head}, sub-account, contra and amount.
                // Without a head, the account serves as its own head.
                for (int i = 0; i < lines.Length; i += 4)
                {
                    // Amounts must be decimal literals such as 1000m; a boxed int would fail this
                    // cast.
                    decimal amount = (decimal)lines[i + 3];
                    // Dr and Cr come from the sign: 120 gives Dr 120, Cr 0, and -120 gives Dr 0,
                    // Cr 120.
                    Add(ds, "Voucher", "VoucherId", Id("Voucher"), "BillmastId", id, "Dt", dt, "VcTypeId", "#3", "VcTypeSubId", BillType,
                        "AcMastId", (lines[i] as string[])?[0] ?? lines[i], "AcHeadId", (lines[i] as string[])?[1] ?? lines[i], "AcSubId", lines[i + 1], "DescAcMastId", lines[i + 2],
                        "Dr", Math.Max(amount, 0m), "Cr", Math.Max(-amount, 0m), "SecId", Sec);
                }
                Add(ds, "Narration", "NarrationId", Id("Narration"), "BillmastId", id, "Narration", "Books");
                Add(ds, "BillExtra", "BillExtraId", Id("BillExtra"), "BillmastId", id, "DayBeginDt", dt);
                Add(ds, LogMast.TABLE, "LogMastId", Id("LogMast"), "FactTableId", id, "FactTblName", "Billmast");
                TransactionTests.Post(ds, EntryEnum.New);
                return id;
            }
        }

        private static decimal Sum(DataSet ds, string column, string filter = null)
        {
            // Compute returns DBNull when no row matches, and that is read here as 0.
            object o = ds.Tables[0].Compute("SUM(" + column + ")", filter ?? string.Empty);
            return o == DBNull.Value ? 0m : Convert.ToDecimal(o);
        }

        private static DataRow Row(DataTable table, string acMastId, string column = "AcMastId")
        {
            // Single throws unless exactly one row matches; the comparison ignores case.
            return table.Rows.Cast<DataRow>().Single(r => string.Equals(r[column].ToString(), acMastId, StringComparison.OrdinalIgnoreCase));
        }

        private string OfBooks(string column)
        {
            // Lists the books' own accounts and leaves out the group, Sub and PL.
            return column + " IN ('" + string.Join("','", books.Cash, books.Bank, books.Capital, books.Sales, books.Rent, books.Debtors) + "')";
        }

        [Fact]
        public void Job72_TrialBalanceBalancesAndCarriesLastYearsProfit()
        {
            // Dr: Cash 1580 + Bank 100 + Rent 120 + Debtors 200 = 2000. Cr: Capital 1000 + Sales
            // 800 + PL 200 = 2000. Sales holds only this year's 500 + 300, since last year's 200
            // now sits in PL.
            DataTable tb = new FinalAcDB().getTrialBalance("2026-04-30", Loc, books.Sec, null, null).Tables[0];
            Assert.Equal(1580m, (decimal)Row(tb, books.Cash)["Dr"]);
            Assert.Equal(800m, (decimal)Row(tb, books.Sales)["Cr"]);
            Assert.Equal(200m, (decimal)Row(tb, PL)["Cr"]);
            Assert.Equal(2000m, tb.Rows.Cast<DataRow>().Sum(r => (decimal)r["Dr"]));
            Assert.Equal(2000m, tb.Rows.Cast<DataRow>().Sum(r => (decimal)r["Cr"]));
        }

        [Fact]
        public void Job74_BalancesFollowTheYearRules()
        {
            AccountDB accountDB = new AccountDB();
            // A balance-sheet account carries on; a trading account starts the year at nought; the deleted bill counts nowhere.
            Assert.Equal(1200m, accountDB.getOpbal(books.Cash, "2026-04-01", Loc, books.Sec));
            Assert.Equal(1700m, accountDB.getOpbal(books.Cash, "2026-04-10", Loc, books.Sec));
            Assert.Equal(1580m, accountDB.getClbal(books.Cash, "2026-04-30", Loc, books.Sec));
            Assert.Equal(0m, accountDB.getOpbal(books.Sales, "2026-04-01", Loc, books.Sec));
            // With the year starting 2025-04-01, Sales closes on 2026-03-31 at the 200 sale, a
            // credit shown as -200. April's -800 is 500 + 300.
            Assert.Equal(-200m, accountDB.getClbal(books.Sales, "2026-03-31", Loc, books.Sec, "2025-04-01"));
            Assert.Equal(-800m, accountDB.getClbal(books.Sales, "2026-04-30", "#ALL", books.Sec));
            // Last year's profit counts in the profit-and-loss account from the next year only.
            Assert.Equal(-200m, accountDB.getClbal(PL, "2026-04-30", Loc, books.Sec));
            Assert.Equal(0m, accountDB.getClbal(PL, "2026-03-31", Loc, books.Sec, "2025-04-01"));
            DataTable list = accountDB.getClbalList(OfBooks("AcMastId"), "2026-04-30", Loc, books.Sec).Tables[0];
            // Debtors: 300 debited less 100 received = 200.
            Assert.Equal(200m, (decimal)Row(list, books.Debtors)["AMOUNT"]);
            Assert.Equal(100m, accountDB.getClBalByActId("#ACACTBANK", "2026-04-30", Loc, books.Sec));
            Assert.Equal(1200m, accountDB.getOpBalByActId("#ACACTCASH", "2026-04-01", Loc, books.Sec));
            Assert.Equal(-200m, accountDB.getTotAcBalance(books.Debtors, null, null, Loc, books.Sec, false));
        }

        [Fact]
        public void Job65_DayBookShowsCashAndAdjustmentTotalsWithoutTheCashLines()
        {
            AccountDB accountDB = new AccountDB();
            DataSet book = accountDB.getDayBook("2026-04-01", "2026-04-30", Loc, books.Sec, null, Settings.userInfo.userId);
            // Cash lines are left out, and each cash bill appears through its contra: the 500
            // receipt as CR and the 120 payment as DR. AJDR and AJCR hold the non-cash bills, 300
            // + 100 = 400 on each side.
            Assert.Equal(120m, Sum(book, "DR"));
            Assert.Equal(500m, Sum(book, "CR"));
            Assert.Equal(400m, Sum(book, "AJDR"));
            Assert.Equal(400m, Sum(book, "AJCR"));
            Assert.Equal(0, book.Tables[0].Select("ACMASTID = '" + books.Cash + "'").Length);
            // all locations: DayBookView
            Assert.Equal(500m, Sum(accountDB.getDayBook("2026-04-01", "2026-04-30", "#ALL", books.Sec, null, Settings.userInfo.userId), "CR"));
            DataSet multi = accountDB.getMultiColumnDayBook("2026-04-01", "2026-04-30", Loc, books.Sec, null, null);
            // CDR 500 and CCR 120 are cash and BDR 100 is bank. ODR 420 = Rent 120 + Debtors 300,
            // and OCR 900 = Sales 500 + 300 + Debtors 100.
            Assert.Equal(new[] { 500m, 120m, 100m, 0m, 420m, 900m },
                new[] { "CDR", "CCR", "BDR", "BCR", "ODR", "OCR" }.Select(c => Sum(multi, c)).ToArray());
        }

        [Fact]
        public void Job66_CashBookListsTheCashLinesAndTheirContraLines()
        {
            AccountDB accountDB = new AccountDB();
            DataSet summary = accountDB.getCashChittaSummerised("2026-04-01", "2026-04-30", Loc, books.Sec, null, "Billmast.Dt");
            // The summary reads from the cash side, 500 in and 120 out. The detail lists the
            // contra lines, so its sides are swapped.
            Assert.Equal(500m, Sum(summary, "DR"));
            Assert.Equal(120m, Sum(summary, "CR"));
            DataSet detail = accountDB.getCashChittaDetail("2026-04-01", "2026-04-30", Loc, books.Sec, "Voucher.AcMastId <> ''", "Billmast.Dt");
            Assert.Equal(120m, Sum(detail, "DR"));
            Assert.Equal(500m, Sum(detail, "CR"));
        }

        [Fact]
        public void Job67_DailySummaries()
        {
            AccountDB accountDB = new AccountDB();
            DataSet byDay = accountDB.getTranSactionSummary("2026-04-01", "2026-04-30", Loc, books.Sec, null, null);
            // Bills fall on four April days: the 5th, 10th, 12th and 20th. The deleted bill of the
            // 25th does not count.
            Assert.Equal(4, byDay.Tables[0].Rows.Count);
            Assert.Equal(400m, Sum(byDay, "AJDR"));
            DataTable byAc = accountDB.getAcDailyTransaction("2026-04-01", "2026-04-30", Loc, books.Sec, null, null).Tables[0];
            Assert.Equal(300m, (decimal)Row(byAc, books.Sales)["AJCR"]);
            Assert.Equal(100m, (decimal)Row(byAc, books.Debtors)["AJCR"]);
            DataSet byBill = accountDB.getVchWiseDailyTransaction("2026-04-01", "2026-04-30", Loc, books.Sec, "1=1", null);
            Assert.Equal(4, byBill.Tables[0].Rows.Count);
            // The credit lines of the four bills: 500 + 120 + 300 + 100 = 1020.
            Assert.Equal(1020m, Sum(byBill, "CR"));
            Assert.DoesNotContain(byBill.Tables[0].Rows.Cast<DataRow>(), r => r["PARTICULARS"] == DBNull.Value);   // bills without a bill address
            DataTable days = accountDB.getDayWiseTranbalList("2026-04-01", "2026-04-30", Loc, books.Sec, "AcMastId = '" + books.Cash + "'").Tables[0];
            // Cash moved on two days: +500 on the 5th and -120 on the 10th.
            Assert.Equal(new[] { 500m, -120m }, days.Rows.Cast<DataRow>().Select(r => (decimal)r["AMOUNT"]).ToArray());

            // Goods notes, listed as bills are: a bill condition and order are turned to the goods note's.
            string goods = Unique("#GM"), goodsNo = Unique("G");
            Run("INSERT INTO GoodsMast (GoodsMastId, BillNo, NoMastId, Dt, VcTypeSubId, AcMastId, AcSubId, Remark, TotAmt, SecId, LocId, R, T) VALUES ('" + goods + "', '"
                + goodsNo + "', '" + books.Series + "', '2026-04-15', '" + books.BillType + "', '" + books.Debtors + "', '" + books.Sub + "', 'Goods in', 250, '" + books.Sec + "', '" + Loc + "', 0, 0)");
            Run("INSERT INTO GoodsAdd (GoodsAddId, GoodsMastId, Name, R, T) VALUES ('" + goods + "A', '" + goods + "', 'Ravi', 0, 0)");
            DataRow note = new InvDALHelperDB().getVchWiseDailyTransaction("2026-04-01", "2026-04-30", Loc, books.Sec, "Billmast.BillNo = '" + goodsNo + "'", "Billmast.Dt").Tables[0].Rows.Cast<DataRow>().Single();
            // PARTICULARS reads as the account's Pfix and the GoodsAdd name, as in De-Ravi. Abrv
            // and SecName come from the series and the section.
            Assert.Equal(new object[] { 250m, "Goods in", "De-Ravi", "BK", "Books section" },
                new[] { note["CR"], note["Narration"], note["PARTICULARS"], note["Abrv"], note["SecName"] });
            // The note is dated 2026-04-15, so a range starting on the 16th leaves it out.
            Assert.Empty(new InvDALHelperDB().getVchWiseDailyTransaction("2026-04-16", "2026-04-30", Loc, books.Sec, "Billmast.BillNo = '" + goodsNo + "'", "Billmast.Dt").Tables[0].Rows);
        }

        [Fact]
        public void Job68_AccountLedgers()
        {
            AccountDB accountDB = new AccountDB();
            DataSet ledger = accountDB.getAcLedger("2026-04-01", "2026-04-30", Loc, books.Sec, "Voucher.AcMastId = '" + books.Cash + "'", null);
            Assert.Equal(new[] { 500m, 120m }, new[] { Sum(ledger, "Dr"), Sum(ledger, "Cr") });
            DataTable multi = accountDB.getMultiAcLedger("2026-04-01", "2026-04-30", Loc, books.Sec, "voucher.AcMastId = '" + books.Cash + "'", null).Tables[0];
            Assert.Equal(2, multi.Rows.Count);
            // Every row carries the same opening balance, 1200 at 2026-04-01.
            Assert.All(multi.Rows.Cast<DataRow>(), r => Assert.Equal(1200m, (decimal)r["opbal"]));
            DataTable group = accountDB.getAcGroupLedger("2026-04-30", Loc, books.Sec, books.Group, null, null).Tables[0];
            Assert.Equal(1580m, (decimal)Row(group, books.Cash)["BAL"]);
            // Cash has four stored lines: 03-15, 03-20, 04-05 and 04-10.
            Assert.Equal(4, Convert.ToInt32(Row(group, books.Cash)["RecNo"]));
            Assert.Equal(0m, group.Rows.Cast<DataRow>().Sum(r => (decimal)r["BAL"]));
            DataTable general = accountDB.getGeneralLedger("2026-04-01", "2026-04-30", Loc, books.Sec, OfBooks("Account.AcMastId"), null, true).Tables[0];
            Assert.Equal(new[] { 500m, 0m }, general.Select("AcMastId = '" + books.Cash + "'").Select(r => (decimal)r["dr"]).ToArray());
            DataTable byLoc = accountDB.getLedgerLocationwise(OfBooks("Account.AcMastId"), "2026-04-01", "2026-04-30", Loc, books.Sec).Tables[0];
            // 1200 + 500 - 120 = 1580.
            Assert.Equal(new[] { 1200m, 500m, 120m, 1580m }, new[] { "OpBAL", "DrBAL", "CrBAL", "BAL" }.Select(c => (decimal)Row(byLoc, books.Cash)[c]).ToArray());
        }

        [Fact]
        public void Job69_SubAccountLedgerAndBalances()
        {
            SubAccountDB subAccountDB = new SubAccountDB();
            DataSet ledger = subAccountDB.getAcSubLedger("2026-04-01", "2026-04-30", Loc, books.Sec, "Voucher.AcSubId = '" + books.Sub + "'", null, "2");
            Assert.Equal(new[] { 300m, 100m }, new[] { Sum(ledger, "Dr"), Sum(ledger, "Cr") });
            Assert.Equal(2, subAccountDB.getAcSubLedgerSummary("2026-04-01", "2026-04-30", Loc, books.Sec, "Voucher.AcSubId = '" + books.Sub + "'", null, "1").Tables[0].Rows.Count);
            // At 2026-04-15 only the 300 of 04-12 is in; by 04-30 the 100 received leaves 200.
            Assert.Equal(300m, subAccountDB.getAcSubOpbal(books.Sub, books.Debtors, "2026-04-15", Loc, books.Sec));
            Assert.Equal(200m, subAccountDB.getAcSubClbal(books.Sub, books.Debtors, "2026-04-30", Loc, books.Sec));
            Assert.Equal(200m, (decimal)subAccountDB.getAcSubClbalByCondi("AcSub.AcMastId = '" + books.Sub + "'", "2026-04-30").Tables[0].Rows[0]["Bal"]);
            DataTable passBook = subAccountDB.getMultiColPassBookStructure().Tables[0];
            Assert.Empty(passBook.Rows);
            Assert.True(passBook.Columns.Contains("BAL") && passBook.Columns.Contains("DrCR"));
        }

        [Fact]
        public void Job70_LinkedAccountBalances()
        {
            AccountDB accountDB = new AccountDB();
            // The same 300 and 200 as the sub-account balances, read here from AcSubSum.
            Assert.Equal(200m, accountDB.getLinkedAcOpClBalance("AcSubSum.AcSubId = '" + books.Sub + "'", "AcSubSum.Dt <= '2026-04-30'", Loc, books.Sec));
            Assert.Equal(300m, accountDB.getLinkedAcOpClBalance("AcSubSum.AcSubId = '" + books.Sub + "'", "AcSubSum.Dt <= '2026-04-15'", Loc, books.Sec));
            DataRow head = accountDB.getLinkedAcHeadBalanceList("Account.AcMastId = '" + books.Debtors + "'").Tables[0].Rows[0];
            Assert.Equal(new[] { 300m, 100m }, new[] { (decimal)head["Dr"], (decimal)head["Cr"] });
            DataRow all = accountDB.getALLLinkedAcGroupBalanceList("Account.AcMastId = '" + books.Debtors + "' AND Voucher.R = 0").Tables[0].Rows[0];
            Assert.Equal(300m, (decimal)all["Dr"]);
        }

        [Fact]
        public void Job71_ReceiptsAndDisbursements()
        {
            AccountDB accountDB = new AccountDB();
            DataTable rd = accountDB.getRandD("2026-04-01", "2026-04-30", Loc, books.Sec, books.Group, null, null).Tables[0];
            Assert.Equal(4, rd.Rows.Count);
            Assert.Equal(800m, (decimal)Row(rd, books.Sales)["Cr"]);
            Assert.Equal(new[] { 300m, 100m }, new[] { (decimal)Row(rd, books.Debtors)["Dr"], (decimal)Row(rd, books.Debtors)["Cr"] });
            Assert.Equal(800m, (decimal)Row(accountDB.getRandD("'" + books.Sales + "'", "2026-04-01", "2026-04-30", Loc, books.Sec).Tables[0], books.Sales)["Cr"]);
            DataRow cash = Row(accountDB.getRandDOpCl("2026-04-01", "2026-04-30", Loc, books.Sec, books.Group, "#ACACTCASH").Tables[0], books.Cash);
            Assert.Equal(new[] { 1m, 1200m, 500m, 120m, 1580m }, new[] { "IsOpCl", "OpBal", "Dr", "Cr", "ClBal" }.Select(c => Convert.ToDecimal(cash[c])).ToArray());
            DataRow fromYear = Row(accountDB.getRandDOpClandFinStarttoToDt("2026-04-10", "2026-04-30", Loc, books.Sec, books.Group, null, null).Tables[0], books.Cash);
            // From 2026-04-10 the account opens at 1700, pays out 120 and closes at 1580. YrDr
            // holds the 500 taken in since the year start.
            Assert.Equal(new[] { 1700m, 0m, 120m, 1580m, 500m }, new[] { "OpBal", "Dr", "Cr", "ClBal", "YrDr" }.Select(c => (decimal)fromYear[c]).ToArray());
            DataRow linked = Row(accountDB.getRanddwithOpByLinkAc(books.Debtors, "2026-04-01", "2026-04-30", YearStart, Loc, books.Sec).Tables[0], books.Debtors);
            Assert.Equal(200m, (decimal)linked["ClBal"]);
            DataTable all = accountDB.getRanDALL("2026-04-01", "2026-04-30", "AcSum.SecId = '" + books.Sec + "'").Tables[0];
            Assert.Equal(800m, (decimal)Row(all, books.Sales)["CR"]);
            DataSet locs = new DataSet();
            locs.Tables.Add().Columns.AddRange(new[] { new DataColumn("LocSecId"), new DataColumn("name") });
            locs.Tables[0].Rows.Add(Loc, "Head Office");
            Assert.Equal(800m, (decimal)Row(accountDB.getRanDALLWITHOP("2026-04-01", "2026-04-30", locs).Tables[0], books.Sales)["CR"]);
        }

        [Fact]
        public void Job73_FinalAccounts()
        {
            AccountDB accountDB = new AccountDB();
            DataSet sheet = accountDB.getBalSheet(YearStart, "2026-04-30", Loc, books.Sec, null, null);
            // Cash 1580 + Bank 100 + Debtors 200 - Capital 1000 - PL 200 = 680, with Sales and
            // Rent (BalSheet 2 and 3) adding nothing. NetBal is the year's profit, Sales 800 -
            // Rent 120 = 680, shown as a credit.
            Assert.Equal(680m, Sum(sheet, "Bal", OfBooks("AcMastId") + " OR AcMastId = '" + PL + "'"));
            Assert.Equal(-680m, (decimal)sheet.Tables[1].Rows[0]["NetBal"]);
            Assert.Equal(-800m, (decimal)Row(accountDB.getTradingAccount("2026-04-01", "2026-04-30", Loc, books.Sec, null, null).Tables[0], books.Sales)["Balance"]);
            Assert.Equal(120m, (decimal)Row(accountDB.getPandL("2026-04-01", "2026-04-30", Loc, books.Sec, null, null).Tables[0], books.Rent)["Balance"]);
            Assert.Equal(0m, (decimal)Row(accountDB.getBalSheetGroup(YearStart, "2026-04-30", Loc, books.Sec, null, null).Tables[0], books.Group)["BAL"]);
            Assert.Equal(1580m, (decimal)Row(accountDB.getBalSheetAccount(YearStart, "2026-04-30", Loc, books.Sec, null, null).Tables[0], books.Cash)["BAL"]);
            FinalAcDB finalAcDB = new FinalAcDB();
            DataRow rent = Row(finalAcDB.turnOver(3, "2026-04-01", "2026-04-30", Loc, books.Sec).Tables[0], books.Rent);
            Assert.Equal(new[] { 120m, 120m, 0m }, new[] { "Balance", "RandD_Dr", "RandD_Cr" }.Select(c => (decimal)rent[c]).ToArray());
            Assert.Equal(1580m, (decimal)Row(finalAcDB.acBalance(OfBooks("account.acmastid"), "2026-04-30", Loc, books.Sec).Tables[0], books.Cash)["Balance"]);
            DataRow cash = Row(finalAcDB.turnOverRandD(OfBooks("AcMastId"), "2026-04-01", "2026-04-30", Loc, books.Sec, true).Tables[0], books.Cash);
            Assert.Equal(new[] { 380m, 500m, 120m }, new[] { "OpBal", "Dr", "Cr" }.Select(c => (decimal)cash[c]).ToArray());

            // The closing-stock accounts, and the empty income and expense sides of the final accounts over the chart (top groups without a parent).
            string stock = books.Account(Unique("Stock "), 2, books.Group, 1, "#STOCKINHAND");
            DataRow clStock = Row(finalAcDB.getClStockAcList().Tables[0], stock);
            Assert.Equal(new object[] { 2, books.Group }, new[] { clStock["Type"], clStock["AcParentId"] });
            // Only the account with act #STOCKINHAND is a closing-stock account, so Cash is absent
            // from the list.
            Assert.Empty(finalAcDB.getClStockAcList().Tables[0].Select("AcMastId = '" + books.Cash + "'"));
            DataSet finalAc = finalAcDB.getFinalAcDS();
            Assert.Equal(new[] { "Income", "Expense" }, finalAc.Tables.Cast<DataTable>().Select(t => t.TableName));
            DataRow group = Row(finalAc.Tables["Expense"], books.Group);
            Assert.Equal(new object[] { DBNull.Value, 0m, "" }, new[] { group["acparentid"], group["Amount"], group["Tag"] });
            Assert.Equal(books.Group, Row(finalAc.Tables["Income"], stock)["acparentid"]);
        }

        [Fact]
        public void Job75_SalesRegisterBreaksBillsIntoTheirOtherLines()
        {
            DataTable register = new AccountDB().getAcSalesRegWithTaxBreakUp("2026-04-01", "2026-04-30", Loc, books.Sec, null, null).Tables[0];
            Assert.Equal(800m, register.Select("AcMastId = '" + books.Sales + "'").Sum(r => (decimal)r["Cr"]));
            Assert.Empty(register.Select("AcMastId = '" + books.Cash + "' AND Dr > 0"));
            Assert.Equal(0m, register.Rows.Cast<DataRow>().Sum(r => (decimal)r["VCr"]));
        }

        [Fact]
        public void Job76_YearEndCarriesTheProfitForward()
        {
            FinalAcDB finalAcDB = new FinalAcDB();
            DataTable carried = finalAcDB.getProfitNextYearList("SecId = '" + books.Sec + "'").Tables[0];
            // Only one ywise row carries this section: the 200 posted with the books.
            Assert.Equal(200m, (decimal)carried.Rows.Cast<DataRow>().Single()["Cr"]);
            Assert.Equal(carried.Rows[0]["ywiseId"], finalAcDB.getProfitNextYearByDtLoc("2026-03-31", Loc));
            Assert.Equal(200m, finalAcDB.opNetProfitAtYearStart(YearStart, "#ALL", books.Sec, YearStart));
            Assert.Equal(0m, finalAcDB.opNetProfitAtYearStart(YearStart, Loc, books.Sec, YearStart)); // the books of #LOC1 begin this year
            // 2026-06-01 falls in the year that opened on 2026-04-01.
            Assert.Equal(new DateTime(2026, 4, 1), DateTime.Parse(finalAcDB.getYearstartDt("2026-06-01")));
            Assert.True(int.Parse(finalAcDB.getTopFinYr()) >= 2027);
            Assert.Contains(Loc, new CompanyDB().getPLTransfer().Tables[0].Rows.Cast<DataRow>().Select(r => r["LocSecId"].ToString()));

            DataSet ywise = finalAcDB.getYwiseEmptyDS();
            // A debit of 50 in an older year also counts in later years: -200 + 50 = -150. Once
            // DeleteYwisebyLocid removes it, PL is back to -200.
            Add(ywise, "ywise", "ywiseId", Id("Ywise"), "AcMastId", PL, "Dt", new DateTime(2020, 3, 31), "Dr", 50m, "Cr", 0m, "SecId", books.Sec);
            Assert.True(finalAcDB.post(ywise, EntryEnum.New));
            Assert.Equal(-150m, new AccountDB().getClbal(PL, "2026-04-30", Loc, books.Sec));
            finalAcDB.DeleteYwisebyLocid("2020-03-31", Loc);
            Assert.Empty(finalAcDB.getProfitNextYearList("Dt = '2020-03-31'").Tables[0].Rows);
            Assert.Equal(-200m, new AccountDB().getClbal(PL, "2026-04-30", Loc, books.Sec));
        }

        [Fact]
        public void DeletedBillsOtherPlacesAndMissingFiltersAreHandled()
        {
            AccountDB accountDB = new AccountDB();
            // The deleted 999 bill counts in no balance, report or day book.
            Assert.Equal(120m, accountDB.getClbal(books.Rent, "2026-04-30", Loc, books.Sec));
            Assert.Equal(120m, (decimal)Row(accountDB.getRandD("2026-04-01", "2026-04-30", Loc, books.Sec, books.Group, null, null).Tables[0], books.Rent)["Dr"]);
            Assert.Empty(accountDB.getDayBook("2026-04-25", "2026-04-25", Loc, books.Sec, null, Settings.userInfo.userId).Tables[0].Rows);
            // Another location or section sees nothing; '#ALL' and a missing (null) filter see everything.
            Assert.Equal(0m, accountDB.getClbal(books.Cash, "2026-04-30", "#LOCX", "#ALL"));
            Assert.Equal(0m, accountDB.getClbal(books.Cash, "2026-04-30", Loc, "#SEC1"));
            Assert.Equal(1580m, accountDB.getClbal(books.Cash, "2026-04-30", "#ALL", "#ALL"));
            Assert.Equal(1580m, (decimal)Row(new FinalAcDB().getTrialBalance("2026-04-30", null, null, null, null).Tables[0], books.Cash)["Dr"]);
            // A group's balance is the sum of the accounts under it; an account's is its own.
            Assert.Equal(1580m, (decimal)Row(accountDB.getBalSheetAccount(YearStart, "2026-04-30", "#ALL", "#ALL", null, null).Tables[0], books.Cash)["BAL"]);
            Assert.Equal(0m, (decimal)Row(accountDB.getBalSheetGroup(YearStart, "2026-04-30", "#ALL", "#ALL", null, null).Tables[0], books.Group)["BAL"]);
        }

        private static void Run(string sql)
        {
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
                db.ExecuteNonQuery(cn, CommandType.Text, sql);
        }

        [Fact]
        public void Job69_SubAccountStatusMultiLedgerAndReceiptsReadAcSubAll()
        {
            SubAccountDB subAccountDB = new SubAccountDB();
            DataTable status = subAccountDB.getSubAcBalStatus("AcSubAll.AcMastId = '" + books.Sub + "'", "2026-04-30", "#ALL", null).Tables[0];
            Assert.Equal(200m, (decimal)status.Rows.Cast<DataRow>().Single()["BAL"]);
            Assert.Equal(books.Debtors, status.Rows[0]["AcParentId"]);
            // a balance condition is put on the closing balance
            Assert.Single(subAccountDB.getSubAcBalStatus("AcSubAll.AcMastId = '" + books.Sub + "'", "2026-04-30", "LedgBalance.Bal > 150", null).Tables[0].Rows);
            Assert.Empty(subAccountDB.getSubAcBalStatus("AcSubAll.AcMastId = '" + books.Sub + "'", "2026-04-30", "LedgBalance.Bal > 250", null).Tables[0].Rows);

            DataTable ledger = subAccountDB.getMultiAcSubLedger("2026-04-15", "2026-04-30", Loc, books.Sec, "voucher.acmastid = '" + books.Debtors + "'", null, "2").Tables[0];
            // From 2026-04-15 every row opens at 300, and the only line in range is the 100
            // received on 04-20.
            Assert.Equal(new[] { 300m }, ledger.Rows.Cast<DataRow>().Select(r => (decimal)r["OPBAL"]).Distinct().ToArray());
            Assert.Equal(100m, (decimal)ledger.Rows.Cast<DataRow>().Single()["Cr"]);

            DataRow rd = subAccountDB.getSubAcRandDWithOpBal("AcSubAll", "'" + books.Debtors + "'", "2026-04-15", "2026-04-30", Loc, books.Sec, null, null).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(new[] { 300m, 0m, 100m }, new[] { "OPBAL", "DR", "CR" }.Select(c => (decimal)rd[c]).ToArray());
            Assert.Empty(subAccountDB.getSubAcRandDWithOpBal("AcSubAll", "'" + books.Debtors + "'", "2026-04-01", "2026-04-30", "#LOCX", "#ALL", null, null).Tables[0].Rows);
        }

        [Fact]
        public void Job70_LinkedAccountBalancesDetailsAndLinkedLists()
        {
            AccountDB accountDB = new AccountDB();
            DataTable detail = accountDB.getLinkedAcBalanceDetail("AcSubSum.AcSubId = '" + books.Sub + "' AND AcSubSum.AcMastId = '" + books.Debtors + "'",
                "voucher.dt >= '2026-04-15' AND voucher.dt <= '2026-04-30'", "1=1", "2026-04-15", "2026-04-30", Loc, books.Sec, null).Tables[0];
            Assert.Equal(300m, detail.Rows.Cast<DataRow>().Sum(r => (decimal)r["opBal"]));
            DataRow receipt = detail.Rows.Cast<DataRow>().Single(r => (decimal)r["cr"] > 0);
            // The one receipt is the 100 of 2026-04-20.
            Assert.Equal(new DateTime(2026, 4, 20), Convert.ToDateTime(receipt["LastReceiptDt"]));

            // a loan sub-account whose interest (a linked account) is posted under the loan head
            string loans = books.Account(Unique("Loans "), 2, books.Group, 1, null), loan = books.Account(Unique("Loan "), 3, loans, 1, null);
            string interest = books.Account(Unique("Interest "), 2, books.Group, 3, null, linkSub: 1);
            // The loan debit goes to account loans with head loans. The next day's interest credit
            // goes to account interest with head loans, so it shows under the loan head.
            books.Bill(new DateTime(2026, 5, 5), new[] { loans, loans }, loan, books.Cash, 1000m, books.Cash, null, loans, -1000m);
            books.Bill(new DateTime(2026, 5, 6), books.Cash, null, interest, 30m, new[] { interest, loans }, loan, books.Cash, -30m);
            DataRow bal = accountDB.getLinkedAcBalance("Voucher.AcMastId = '" + interest + "'", "1=1", "2026-05-31", Loc, books.Sec, null).Tables[0].Rows.Cast<DataRow>().Single();
            // The 30 of interest credited reads as Bal -30, against head loans and sub loan.
            Assert.Equal(new object[] { loans, loan, 30m, -30m, accountDB.getAcNameByID(loans) }, new[] { "AcHeadId", "AcSubId", "Cr", "Bal", "AcParentName" }.Select(c => bal[c]).ToArray());
            Assert.Empty(accountDB.getLinkedAcBalance("Voucher.AcMastId = '" + interest + "'", "1=1", "2026-05-31", "#LOCX", "#ALL", null).Tables[0].Rows);

            DataTable party = accountDB.getLinkedTranListPartyWise("voucher.AcSubId = '" + loan + "'", null).Tables[0];
            // Sorted so the check holds whatever order the rows come back in: the 1000 loan and
            // the 30 interest.
            Assert.Equal(new[] { 1000m, 30m }, party.Rows.Cast<DataRow>().Select(r => (decimal)r["Dr"] + (decimal)r["Cr"]).OrderByDescending(x => x).ToArray());

            DataRow linked = new LinkListDB().getLinkedListByAcMastID(loan, "2026-05-01", "2026-05-31", YearStart, Loc, books.Sec).Tables[0].Rows.Cast<DataRow>().Single();
            // There is no interest before 2026-05-01, so OpBal is 0 and the 30 of 05-06 is the
            // closing balance.
            Assert.Equal(new object[] { interest, 30m, 30m, 0m }, new[] { "AcMastId", "ClBal", "Cr", "OpBal" }.Select(c => linked[c]).ToArray());
        }

        [Fact]
        public void JournalListAndVoucherPrintShowTheSubAccountAndItsSecondLanguageName()
        {
            // The second-language name exists only for KN, so with lang set to KN the NameK column
            // reads Sub K.
            Run("INSERT INTO AcMastK (AcMastKId, AcMastId, Lang, NameK, R, T) VALUES ('" + Unique("K") + "', '" + books.Sub + "', 'KN', 'Sub K', 0, 0)");
            Settings.generalSetting.lang = "KN";
            try
            {
                DataTable journal = new AccountDB().getJournalList("Voucher.AcSubId = '" + books.Sub + "'", "Billmast.Dt <= '2026-04-30'", null).Tables[0];
                // The Sub's two lines: 300 on 04-12 and 100 on 04-20.
                Assert.Equal(new[] { 300m, 100m }, journal.Rows.Cast<DataRow>().Select(r => (decimal)r["Dr"] + (decimal)r["Cr"]).ToArray());
                Assert.All(journal.Rows.Cast<DataRow>(), r => Assert.Equal("Sub K", r["NameK"]));
                VoucherDB voucherDB = new VoucherDB();
                string bill = journal.Rows[0]["BillmastId"].ToString();
                DataTable print = voucherDB.getVoucherTranPrintData("Billmast.BillmastId = '" + bill + "'", null).Tables[0];
                Assert.Equal(new object[] { books.Debtors, "Sub K" }, new[] { "AcMastId", "NameK" }.Select(c => print.Rows[0][c]).ToArray());
                Assert.Equal(2, print.Rows.Count);
                DataTable iso = voucherDB.getVoucherTranPrintDataWithISO(null, "Billmast.BillmastId = '" + bill + "'", null).Tables[0];
                Assert.Equal(new object[] { "Head Office", 0 }, new[] { "LocSecName", "ISFLAG" }.Select(c => iso.Rows[0][c]).ToArray());
            }
            finally
            {
                // Settings is static and shared with other tests, so lang is put back here even
                // when an assert fails.
                Settings.generalSetting.lang = string.Empty;
            }
        }

        [Fact]
        public void LocationAndSectionWiseBalancesListTheLocationsWithASecondLanguageName()
        {
            AccountDB accountDB = new AccountDB();
            DataRow loc = Row(accountDB.getLocWiseBalance(books.Cash, "2026-04-30", books.Sec).Tables[0], Loc, "LocSecId");
            Assert.Equal(new object[] { 1580m, "Head Office" }, new[] { "CLBAL", "LocNameK" }.Select(c => loc[c]).ToArray());
            DataTable bySec = accountDB.getSecWiseBalance(books.Cash, YearStart, "2026-04-30", Loc, null).Tables[0];
            Assert.Equal(1580m, (decimal)Row(bySec, books.Sec, "LocSecId")["clBAL"]);
            // Cash was posted under the books section, so the section shows 1580 and the #LOC1 row
            // shows 0.
            Assert.Equal(0m, (decimal)Row(bySec, Loc, "LocSecId")["clBAL"]);
            DataRow rd = Row(accountDB.getLocWiseRandDWithOp(books.Cash, "2026-04-10", "2026-04-30", books.Sec).Tables[0], Loc, "LocSecId");
            Assert.Equal(new[] { 1700m, 0m, 120m }, new[] { "OPBAL", "DR", "CR" }.Select(c => (decimal)rd[c]).ToArray());
            // The section is never listed as a location.
            Assert.Empty(accountDB.getLocWiseBalance(books.Cash, "2026-04-30", books.Sec).Tables[0].Select("LocSecId = '" + books.Sec + "'"));
        }

        [Fact]
        public void DayBookSummariesInterBranchLinesAndTheSalesTaxSummary()
        {
            AccountDB accountDB = new AccountDB();
            DataTable byAc = accountDB.getDayBookForGalsaZa1("2026-04-01", "2026-04-30", Loc, books.Sec, null, null).Tables[0];
            DataRow sales = byAc.Rows.Cast<DataRow>().Single(r => (string)r["ACCOUNT"] == accountDB.getAcNameByID(books.Sales));
            // Sales had two April bills: 500 came by cash and 300 by adjustment.
            Assert.Equal(new[] { 2m, 500m, 300m }, new[] { "TOTVCH", "CR", "AJCR" }.Select(c => Convert.ToDecimal(sales[c])).ToArray());
            Assert.Equal(new[] { 120m, 500m, 400m, 400m }, new[] { "DR", "CR", "AJDR", "AJCR" }.Select(c => byAc.Rows.Cast<DataRow>().Sum(r => (decimal)r[c])).ToArray());
            DataTable byType = accountDB.getDayBookForGalsaZa("2026-04-01", "2026-04-30", Loc, books.Sec, null, null).Tables[0];
            Assert.Equal(byAc.Rows.Count + 1, byType.Rows.Count);

            string bill = books.Bill(new DateTime(2026, 5, 2), "#IS", null, books.Cash, 50m, books.Cash, null, "#IS", -50m);
            DataRow inter = accountDB.getInterSoleDayBook("2026-05-02", Loc).Tables[0].Rows.Cast<DataRow>().Single(r => (string)r["BillmastId"] == bill);
            Assert.Equal(new object[] { 50m, "HO", "HO" }, new[] { "Dr", "BrPfix", "ConLocBrPfix" }.Select(c => inter[c]).ToArray());
            // the voucher print of a bill with inter-branch lines
            Assert.Single(new VoucherDB().getVoucherTranPrintDataWithISO("Voucher.LocId = '" + Loc + "'", "Billmast.BillmastId = '" + bill + "'", null).Tables[0].Rows);
            // The deleted bill gives no rows.
            Assert.Empty(new VoucherDB().getVoucherTranPrintDataWithISO("Voucher.LocId = '" + Loc + "'", "Billmast.BillmastId = '" + books.Cancelled + "'", null).Tables[0].Rows);

            string sale = Unique("VS"), output = Unique("VO"), group = Unique("G");
            Run("INSERT INTO VatClass (VatClassId, Name, VatType, TaxGroup, R, T) VALUES ('" + sale + "', 'Sales 5', 'SALE', '" + group + "', 0, 0)");
            Run("INSERT INTO VatClass (VatClassId, Name, VatType, TaxGroup, R, T) VALUES ('" + output + "', 'Output 5', 'OUTPUT', '" + group + "', 0, 0)");
            string sales5 = books.Account(Unique("Sales5 "), 2, books.Group, 2, null, vatClassId: sale);
            string vat5 = books.Account(Unique("Vat5 "), 2, books.Group, 1, null, vatClassId: output);
            // Cash 105 is split into 100 for Sales5 and 5 for Vat5. Both are credits, so they read
            // as -100 and -5.
            books.Bill(new DateTime(2026, 5, 3), books.Cash, null, sales5, 105m, sales5, null, books.Cash, -100m, vat5, null, books.Cash, -5m);
            DataRow tax = accountDB.getSummerisedAcSalesWithTaxBreakUp("2026-05-01", "2026-05-31", Loc, books.Sec,
                "Account.AcMastId IN ('" + sales5 + "', '" + vat5 + "')", null).Tables[0].Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { -100m, -5m }, new[] { "Amount", "Vamount" }.Select(c => tax[c]).ToArray());
        }
    }
}
