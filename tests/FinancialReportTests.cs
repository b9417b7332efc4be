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
        private const string Loc = "#LOC1", YearStart = "2026-04-01", PL = "#ACMASPANDLAC";

        private static Books books;

        public FinancialReportTests(StandIn standIn)
        {
            StandIn.LogIn();
            if (books == null)
                books = new Books();
        }

        private static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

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
            public readonly string Sec = Unique("SEC"), Group, Cash, Bank, Capital, Sales, Rent, Debtors, Sub, Series, BillType, Cancelled;

            public Books()
            {
                Group = Account(Unique("Books "), 1, "#ROOT", 1, null);
                Cash = Account(Unique("Cash "), 2, Group, 1, "#ACACTCASH");
                Bank = Account(Unique("Bank "), 2, Group, 1, "#ACACTBANK");
                Capital = Account(Unique("Capital "), 2, Group, 1, null);
                Sales = Account(Unique("Sales "), 2, Group, 2, null);
                Rent = Account(Unique("Rent "), 2, Group, 3, null);
                Debtors = Account(Unique("Debtors "), 2, Group, 1, null);
                Sub = Account(Unique("Sub "), 3, Debtors, 1, null);
                if (!new AccountDB().isAcmastId(PL))
                    Account("Profit and loss", 2, Group, 1, "#ACACTPL", PL);
                Series = NewSeries();
                BillType = NewBillType();
                Bill(new DateTime(2026, 3, 15), Cash, null, Capital, 1000m, Capital, null, Cash, -1000m);
                Bill(new DateTime(2026, 3, 20), Cash, null, Sales, 200m, Sales, null, Cash, -200m);
                Bill(new DateTime(2026, 4, 5), Cash, null, Sales, 500m, Sales, null, Cash, -500m);
                Bill(new DateTime(2026, 4, 10), Rent, null, Cash, 120m, Cash, null, Rent, -120m);
                Bill(new DateTime(2026, 4, 12), Debtors, Sub, Sales, 300m, Sales, null, Debtors, -300m);
                Bill(new DateTime(2026, 4, 20), Bank, null, Debtors, 100m, Debtors, Sub, Bank, -100m);
                Cancelled = Bill(new DateTime(2026, 4, 25), Rent, null, Cash, 999m, Cash, null, Rent, -999m);
                VoucherDS ds = new VoucherDS();
                new VoucherDB().fillByID(ds, Cancelled);
                foreach (DataTable table in ds.Tables)
                    foreach (DataRow row in table.Select())
                        if (row.RowState == DataRowState.Added) table.Rows.Remove(row); else row["R"] = 5;
                Post(ds, EntryEnum.Delete);
                DataSet ywise = new FinalAcDB().getYwiseEmptyDS();
                Add(ywise, "ywise", "ywiseId", Id("Ywise"), "AcMastId", PL, "Dt", new DateTime(2026, 3, 31), "Dr", 0m, "Cr", 200m, "SecId", Sec);
                Assert.True(new FinalAcDB().post(ywise, EntryEnum.New));
            }

            private string Account(string name, int type, string parent, int balSheet, string actId, string id = null)
            {
                AccountDS ds = new AccountDS();
                id = id ?? Id("AcMast");
                string tno = TranDB.getTranNo();
                Add(ds, "AcMast", "AcMastId", id, "Account", name, "Name", name, "Type", type, "AcParentId", parent, "AcSuperId", Group ?? id,
                    "AcActId", actId ?? "#ACACTGENERAL", "BalSheet", balSheet, "Pfix", name.Substring(0, 2), "Pname", name, "PrintOrder", 1, "TNo", tno);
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

            /// <summary>Posts a bill; each line is account, sub-account, contra account and amount (debit above nought).</summary>
            public string Bill(DateTime dt, params object[] lines)
            {
                VoucherDS ds = new VoucherDS();
                string id = Id("Billmast"), tno = TranDB.getTranNo();
                Add(ds, "Billmast", "BillmastId", id, "BillNo", Unique("BK"), "Pfix", "BK", "Vcno", 1, "NoMastId", Series, "NoEntryType", 0, "Dt", dt,
                    "VcTypeId", "#3", "VcTypeSubId", BillType, "SecId", Sec, "Un", "admin", "AID", Settings.userInfo.userId, "ShrinkType", 0, "TNo", tno);
                for (int i = 0; i < lines.Length; i += 4)
                {
                    decimal amount = (decimal)lines[i + 3];
                    Add(ds, "Voucher", "VoucherId", Id("Voucher"), "BillmastId", id, "Dt", dt, "VcTypeId", "#3", "VcTypeSubId", BillType,
                        "AcMastId", lines[i], "AcHeadId", lines[i], "AcSubId", lines[i + 1], "DescAcMastId", lines[i + 2],
                        "Dr", Math.Max(amount, 0m), "Cr", Math.Max(-amount, 0m), "SecId", Sec);
                }
                Add(ds, "Narration", "NarrationId", Id("Narration"), "BillmastId", id, "Narration", "Books");
                Add(ds, "BillExtra", "BillExtraId", Id("BillExtra"), "BillmastId", id, "DayBeginDt", dt);
                Add(ds, LogMast.TABLE, "LogMastId", Id("LogMast"), "FactTableId", id, "FactTblName", "Billmast");
                Post(ds, EntryEnum.New);
                return id;
            }

            private static void Post(VoucherDS ds, EntryEnum entry)
            {
                DataBase db = new DataBase();
                db.prepareDsForUpdation(ds, "Billmast", entry);
                using (IDbConnection cn = db.GetConnection())
                {
                    IDbTransaction tran = cn.BeginTransaction(IsolationLevel.ReadCommitted);
                    new VoucherDB().post(ds, entry, tran, db);
                    tran.Commit();
                }
            }
        }

        private static decimal Sum(DataSet ds, string column, string filter = null)
        {
            object o = ds.Tables[0].Compute("SUM(" + column + ")", filter ?? string.Empty);
            return o == DBNull.Value ? 0m : Convert.ToDecimal(o);
        }

        private static DataRow Row(DataTable table, string acMastId, string column = "AcMastId")
        {
            return table.Rows.Cast<DataRow>().Single(r => string.Equals(r[column].ToString(), acMastId, StringComparison.OrdinalIgnoreCase));
        }

        private string OfBooks(string column)
        {
            return column + " IN ('" + string.Join("','", books.Cash, books.Bank, books.Capital, books.Sales, books.Rent, books.Debtors) + "')";
        }

        [Fact]
        public void Job72_TrialBalanceBalancesAndCarriesLastYearsProfit()
        {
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
            Assert.Equal(-200m, accountDB.getClbal(books.Sales, "2026-03-31", Loc, books.Sec, "2025-04-01"));
            Assert.Equal(-800m, accountDB.getClbal(books.Sales, "2026-04-30", "#ALL", books.Sec));
            // Last year's profit counts in the profit-and-loss account from the next year only.
            Assert.Equal(-200m, accountDB.getClbal(PL, "2026-04-30", Loc, books.Sec));
            Assert.Equal(0m, accountDB.getClbal(PL, "2026-03-31", Loc, books.Sec, "2025-04-01"));
            DataTable list = accountDB.getClbalList(OfBooks("AcMastId"), "2026-04-30", Loc, books.Sec).Tables[0];
            Assert.Equal(200m, (decimal)Row(list, books.Debtors)["AMOUNT"]);
            Assert.Equal(100m, accountDB.getClBalByActId("#ACACTBANK", "2026-04-30", Loc, books.Sec));
            Assert.Equal(1200m, accountDB.getOpBalByActId("#ACACTCASH", "2026-04-01", Loc, books.Sec));
            Assert.Equal(-200m, accountDB.getTotAcBalance(books.Debtors, null, null, Loc, books.Sec, false));
        }
    }
}
