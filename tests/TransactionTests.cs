using System;
using System.Data;
using Common;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>Vouchers, bills, provisions, cancellations, bill-wise references and authorisation lists (jobs 50-55).</summary>
    [Collection("db")]
    public class TransactionTests
    {
        public TransactionTests(StandIn standIn)
        {
            StandIn.LogIn();
        }

        internal static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        internal static void Stamp(DataRow row)
        {
            row["LocId"] = Settings.locationInfo.locationID;
            row["uid"] = Settings.userInfo.userId;
            row["mid"] = "#MNU";
            row["R"] = 0;
            row["T"] = 0;
            row["SlNo"] = row.Table.Rows.Count + 1;
        }

        internal static DataRow Add(DataSet ds, string table, params object[] pairs)
        {
            DataRow row = ds.Tables[table].NewRow();
            row[0] = new ControlDB().NewPrimaryId(table);
            Stamp(row);
            for (int i = 0; i < pairs.Length; i += 2)
                row[(string)pairs[i]] = pairs[i + 1] ?? DBNull.Value;
            ds.Tables[table].Rows.Add(row);
            return row;
        }

        /// <summary>A bill as the bill screens make it: one accounting line per side, and for each item line its stock movement.</summary>
        internal static VoucherDS NewBill(string vcTypeId, DateTime dt, string partyAc, decimal total, params object[] lines)
        {
            VoucherDS ds = new VoucherDS();
            DataRow bill = Add(ds, "Billmast", "BillNo", Unique("B"), "NoEntryType", 0, "Dt", dt, "VcTypeId", vcTypeId, "VcTypeSubId", vcTypeId,
                "AcSubId", partyAc, "TotDr", total, "TotCr", total, "SecId", Settings.locationInfo.SecID, "VoFormType", 0);
            bill["TNo"] = TranDB.getTranNo();
            string id = bill["BillmastId"].ToString();
            bool purchase = vcTypeId == "#4";
            Add(ds, "Voucher", "BillmastId", id, "Dt", dt, "VcTypeId", vcTypeId, "AcMastId", purchase ? "#PURCH" : "#C", "Dr", total, "Cr", 0m);
            Add(ds, "Voucher", "BillmastId", id, "Dt", dt, "VcTypeId", vcTypeId, "AcMastId", purchase ? "#CR" : "#SALES", "AcSubId", partyAc, "Dr", 0m, "Cr", total);
            Add(ds, "BillExtra", "BillmastId", id, "DayBeginDt", dt);
            Add(ds, "Narration", "BillmastId", id, "Narration", "Bill of " + partyAc);
            for (int i = 0; i < lines.Length; i += 3)
            {
                string item = (string)lines[i];
                decimal qty = Convert.ToDecimal(lines[i + 1]), rate = Convert.ToDecimal(lines[i + 2]);
                string refId = null;
                if (purchase)
                    refId = Add(ds, "ItRefMast", "ItMastId", item, "BillmastId", id, "TrackNo", Unique("TR"), "Barcode", Unique("BC"), "Dt", dt,
                        "PurchRate", rate, "SaleRate", rate * 1.25m, "VcTypeId", vcTypeId, "AcSubId", partyAc, "SecId", Settings.locationInfo.SecID)["ItRefMastId"].ToString();
                else
                    refId = (string)new DataBase().ExecuteScalar(new DataBase().GetConnection(), CommandType.Text,
                        "SELECT TOP 1 ItRefMastId FROM ItRefMast WHERE ItMastId = '" + item + "' AND R = 0 ORDER BY Dt");
                Add(ds, "BillDet", "BillmastId", id, "ItMastId", item, "Dt", dt, "VcTypeId", vcTypeId, "Qty", qty, "Rate", rate, "Amount", qty * rate,
                    purchase ? "PurchQty" : "SalesQty", qty, purchase ? "Dr" : "Cr", qty * rate);
                Add(ds, "ItRefDet", "ItRefMastId", refId, "ItRefBaseId", refId, "ItMastId", item, "BillmastId", id, "Dt", dt, "VcTypeId", vcTypeId,
                    "VcTypeSubId", vcTypeId, "AcSubId", partyAc, "Qty", qty, "Rate", rate, "Amount", qty * rate, "WorkId", "#T", "SecId", Settings.locationInfo.SecID,
                    purchase ? "PurchQty" : "SalesQty", qty, purchase ? "PhyPurchQty" : "PhySalesQty", qty);
            }
            Add(ds, LogMast.TABLE, "FactTableId", id, "FactTblName", "Billmast");
            return ds;
        }

        /// <summary>Posts a bill the way the bill screens do: prepare, then VoucherDB.post inside the caller's transaction.</summary>
        internal static void Post(VoucherDS ds, EntryEnum entry)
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

        internal static VoucherDS Fill(string billmastId)
        {
            VoucherDS ds = new VoucherDS();
            new VoucherDB().fillByID(ds, billmastId);
            foreach (DataTable table in ds.Tables)
                for (int i = table.Rows.Count - 1; i >= 0; i--)
                    if (table.Rows[i].RowState == DataRowState.Added)
                        table.Rows.RemoveAt(i);   // the blank row that fillByID adds to an empty table
            return ds;
        }

        internal static object Scalar(string sql)
        {
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
                return db.ExecuteScalar(cn, CommandType.Text, sql);
        }

        [Fact]
        public void VoucherIsPostedFilledEditedAndListed()
        {
            VoucherDS ds = NewBill("#1", new DateTime(2026, 6, 3), Unique("P"), 250m);
            string id = ds.Tables["Billmast"].Rows[0]["BillmastId"].ToString();
            string billNo = ds.Tables["Billmast"].Rows[0]["BillNo"].ToString();
            Post(ds, EntryEnum.New);

            VoucherDS back = Fill(id);
            Assert.Equal(billNo, back.Tables["Billmast"].Rows[0]["BillNo"]);
            Assert.Equal(2, back.Tables["Voucher"].Rows.Count);
            Assert.Equal(billNo, back.Tables["LogMast"].Rows[0]["LogDesc"]);
            Assert.Equal(ds.Tables["Billmast"].Rows[0]["TNo"], back.Tables["Voucher"].Rows[0]["TNo"]);

            VoucherDB voucherDB = new VoucherDB();
            Assert.Equal(id, voucherDB.getByBillNo(billNo));
            Assert.Equal(new DateTime(2026, 6, 3), voucherDB.getVchDt(id));
            DataRow tot = voucherDB.getTotVouchers("BillmastId = '" + id + "'").Tables[0].Rows[0];
            Assert.Equal(250m, tot["totdr"]);
            Assert.Equal(250m, voucherDB.getVoucherTotCashAmount("BillmastId = '" + id + "'"));

            back.Tables["Billmast"].Rows[0]["RefNo"] = "CHQ-1";
            back.Tables["Voucher"].Rows[1].Delete();
            Post(back, EntryEnum.Modify);
            Assert.Equal("CHQ-1", Scalar("SELECT RefNo FROM Billmast WHERE BillmastId = '" + id + "'"));
            Assert.Equal(1, voucherDB.getNumberOfAcTransactions("BillmastId = '" + id + "'"));
            Assert.Equal(1, Scalar("SELECT COUNT(*) FROM Voucher WHERE BillmastId = '" + id + "' AND R = 5"));
        }
    }
}
