using System;
using System.Data;
using Common;
using Xunit;
using static DataAccess.Tests.StandIn;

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
                    "VcTypeSubId", vcTypeId, "AcSubId", partyAc, "Qty", qty, "Rate", rate, "Amount", qty * rate, "WorkId", "#T", "Flag", 0, "SecId", Settings.locationInfo.SecID,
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
            Assert.Equal(id, voucherDB.getByCondi("Billmast.BillmastId = '" + id + "'").Tables[0].Rows[0]["BillmastId"]);

            back.Tables["Billmast"].Rows[0]["RefNo"] = "CHQ-1";
            back.Tables["Voucher"].Rows[1].Delete();
            Post(back, EntryEnum.Modify);
            Assert.Equal("CHQ-1", Scalar("SELECT RefNo FROM Billmast WHERE BillmastId = '" + id + "'"));
            Assert.Equal(1, voucherDB.getNumberOfAcTransactions("BillmastId = '" + id + "'"));
            Assert.Equal(1, Scalar("SELECT COUNT(*) FROM Voucher WHERE BillmastId = '" + id + "' AND R = 5"));
        }
    
        /// <summary>A numbering series for bills: prefix RC, duplicates checked over all time.</summary>
        private static string NewSeries()
        {
            string id = Unique("#NM");
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                db.ExecuteNonQuery(cn, CommandType.Text, "INSERT INTO NoMast (NoMastId, Name, Abrv, NoGenCode, BrPrefixType, R, T) VALUES ('" + id + "', 'Receipts', 'RC', 'N', 0, 0, 0)");
                db.ExecuteNonQuery(cn, CommandType.Text, "INSERT INTO NoConfig (NoConfigId, NoMastId, Dt, PrdTypeId, Pfix, Sfix, NoEntryType, ChkDupli, R, T) " +
                    "VALUES ('" + id + "C', '" + id + "', '2026-04-01', '#NR', 'RC', '', 0, 1, 0, 0)");
            }
            return id;
        }

        [Fact]
        public void NumbersAreGivenAndDuplicatesAndMissingTNoRefused()
        {
            string series = NewSeries();
            VoucherDS ds = NewBill("#1", new DateTime(2026, 6, 4), Unique("P"), 100m);
            DataRow bill = ds.Tables["Billmast"].Rows[0];
            bill["NoMastId"] = series;
            bill["Vcno"] = 0;
            Add(ds, "AcRefMast", "RefNo", "new", "BillDt", bill["Dt"], "BillAmt", 100m, "BillmastId", bill["BillmastId"]);
            Add(ds, "AcRefDet", "AcRefMastId", ds.Tables["AcRefMast"].Rows[0]["AcRefMastId"], "RefType", 4, "BillmastId", bill["BillmastId"], "Cr", 100m);
            Post(ds, EntryEnum.Normal);
            Assert.Equal("RC1", Scalar("SELECT BillNo FROM Billmast WHERE BillmastId = '" + bill["BillmastId"] + "'"));
            Assert.Equal("RC1", Scalar("SELECT RefNo FROM AcRefMast WHERE BillmastId = '" + bill["BillmastId"] + "'"));

            VoucherDS dup = NewBill("#1", new DateTime(2026, 6, 5), Unique("P"), 100m);
            DataRow manual = dup.Tables["Billmast"].Rows[0];
            manual["NoMastId"] = series;
            manual["NoEntryType"] = 1;
            manual["BillNo"] = "RC1";
            DALException refused = Assert.Throws<DALException>(() => Post(dup, EntryEnum.New));
            Assert.StartsWith("Duplicate Number", refused.Message);
            manual["BillNo"] = "RC2";
            Post(dup, EntryEnum.New);

            VoucherDS noTNo = NewBill("#1", new DateTime(2026, 6, 5), Unique("P"), 10m);
            noTNo.Tables["Billmast"].Rows[0]["TNo"] = DBNull.Value;
            Assert.Contains("TNO", Assert.ThrowsAny<Exception>(() => Post(noTNo, EntryEnum.New)).Message);
        }

        [Fact]
        public void ProvisionsArePostedAsProvisionOrJournal()
        {
            ProvTrDS ds = new ProvTrDS();
            DataRow mast = Add(ds, "ProvTrMast", "NoMastId", NewSeries(), "NoEntryType", 0, "Vcno", 0, "Dt", new DateTime(2026, 9, 30),
                "FromDt", new DateTime(2026, 7, 1), "ToDt", new DateTime(2026, 9, 30), "VcTypeId", "#401", "SecId", "#SEC1");
            mast["TNo"] = TranDB.getTranNo();
            string id = mast["ProvTrMastId"].ToString();
            Add(ds, "ProvTrDet", "ProvTrMastId", id, "EffectCode", "BD", "IncomeExpAcMastID", "#BADDEBT", "BalsheetAcMastID", "#PROV", "Dr", 120m);
            Add(ds, "ProvTrDet", "ProvTrMastId", id, "EffectCode", "BD", "IncomeExpAcMastID", "#BADDEBT", "BalsheetAcMastID", "#PROV", "Dr", 30m);
            ProvTranDB provTranDB = new ProvTranDB();
            Assert.True(provTranDB.post(ds, EntryEnum.Add));

            ProvTrDS back = new ProvTrDS();
            provTranDB.fillByID(back, id);
            Assert.Equal("RC1", back.Tables["ProvTrMast"].Rows[0]["BillNo"]);
            Assert.Equal(2, back.Tables["ProvTrDet"].Rows.Count);
            Assert.Equal(1, provTranDB.getProvisionMastList("ProvTrMast.ProvTrMastId = '" + id + "'").Tables[0].Rows.Count);
            DataRow sum = new FinalAcDB().GetProvisionEntry("2026-07-01", "2026-09-30", "#LOC1", "#ALL", 1).Tables[0].Select("BalsheetAcMastID = '#PROV'")[0];
            Assert.Equal(150m, Convert.ToDecimal(sum["Dr"]));

            // A second provision given the first one's number by hand is refused.
            ProvTrDS dup = new ProvTrDS();
            DataRow dm = Add(dup, "ProvTrMast", "NoMastId", mast["NoMastId"], "NoEntryType", 1, "BillNo", "RC1", "Dt", new DateTime(2026, 10, 31), "VcTypeId", "#401", "SecId", "#SEC1");
            dm["TNo"] = TranDB.getTranNo();
            Assert.Equal("Duplicate Number", Assert.Throws<DALException>(() => provTranDB.post(dup, EntryEnum.New)).InnerException.Message);
            dm["BillNo"] = "RC2";
            Assert.True(provTranDB.post(dup, EntryEnum.New));

            // A provision of type #403 is a journal bill: BillMast is its fact table.
            ProvTrDS journal = new ProvTrDS();
            DataRow jm = Add(journal, "ProvTrMast", "VcTypeId", "#403", "Dt", new DateTime(2026, 9, 30));
            DataRow jb = Add(journal, "BillMast", "BillNo", Unique("J"), "NoEntryType", 0, "Dt", new DateTime(2026, 9, 30), "VcTypeId", "#403", "SecId", "#SEC1");
            jb["TNo"] = TranDB.getTranNo();
            jm["BillmastId"] = jb["BillmastId"];
            jb["ProvTrMastId"] = jm["ProvTrMastId"];
            Assert.True(provTranDB.post(journal, EntryEnum.New));
            ProvTrDS jback = new ProvTrDS();
            provTranDB.fillByID(jback, jb["BillmastId"].ToString(), "BillMastId");
            Assert.Equal(jm["ProvTrMastId"], jback.Tables["ProvTrMast"].Rows[0]["ProvTrMastId"]);
            Assert.Equal("#403", provTranDB.getentityproperty(jb["BillmastId"].ToString()).Tables[0].Rows[0]["VcTypeId"]);
        }

        [Fact]
        public void CancelledBillLeavesTheListsAndKeepsItsReason()
        {
            VoucherDS ds = NewBill("#2", new DateTime(2026, 6, 6), Unique("P"), 75m);
            string id = ds.Tables["Billmast"].Rows[0]["BillmastId"].ToString();
            Post(ds, EntryEnum.New);

            VoucherDS cancel = Fill(id);
            cancel.Tables["Billmast"].Rows[0]["T"] = 1;
            string reason = Unique("#RS");
            InventoryTests.Exec("INSERT INTO AllMast (AllMastId, Name, Type, R, T) VALUES ('" + reason + "', 'Duplicate entry', 2, 0, 0)");
            Add(cancel, "CancelRule", "FactId", id, "BillmastId", id, "Reason", "Entered twice", "ReasonId", reason);
            Assert.True(new CancelRuleDB().post(cancel, "Billmast", "BillmastId", "UPDATE Voucher SET T = 1 WHERE BillmastId = '" + id + "'"));

            VoucherDB voucherDB = new VoucherDB();
            Assert.Equal(0, voucherDB.getNumberOfAcTransactions("BillmastId = '" + id + "'"));
            Assert.Equal(0, Convert.ToInt32(voucherDB.getTotVouchers("BillmastId = '" + id + "'").Tables[0].Rows[0]["totno"]));
            Assert.Equal(1, Scalar("SELECT COUNT(*) FROM CanceledBillMast WHERE BillmastId = '" + id + "'"));
            DataRow why = (DataRow)Assert.Single(new CancelRuleDB().getByFactID(id).Tables[0].Rows);
            Assert.Equal("Entered twice", why["Reason"]);
            Assert.Equal("Duplicate entry", why["CancelRuleName"]);
            Assert.Equal(2, Scalar("SELECT COUNT(*) FROM DACompany_P.dbo.BackLog WHERE FactId = '" + id + "'"));

            // Cancelling the bill that closed an account (VoFormType 1) opens the account again.
            string account = Unique("#AC");
            VoucherDS closing = NewBill("#2", new DateTime(2026, 6, 6), account, 20m);
            string closingId = closing.Tables["Billmast"].Rows[0]["BillmastId"].ToString();
            closing.Tables["Billmast"].Rows[0]["VoFormType"] = 1;
            Post(closing, EntryEnum.New);
            InventoryTests.Exec("INSERT INTO AcMast (AcMastId, Account, Name, Type, IsClosed, BillmastId, R, T) VALUES ('" + account + "', 'SB-9', 'Closed', 3, 1, '" + closingId + "', 0, 0)");
            VoucherDS reopen = Fill(closingId);
            reopen.Tables["Billmast"].Rows[0]["T"] = 1;
            Assert.True(new CancelRuleDB().post(reopen, "Billmast", "BillmastId", "UPDATE Voucher SET T = 1 WHERE BillmastId = '" + closingId + "'"));
            Assert.Equal(0, Scalar("SELECT COUNT(*) FROM AcMast WHERE AcMastId = '" + account + "' AND (IsClosed <> 0 OR BillmastId IS NOT NULL)"));
        }

        [Fact]
        public void BillWiseReferencesCarryTheirBalance()
        {
            string party = Unique("#SA"), head = "#CR" + Guid.NewGuid().ToString("N").Substring(0, 6);
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                db.ExecuteNonQuery(cn, CommandType.Text, "INSERT INTO AcMast (AcMastId, Account, Name, Type, AcParentId, R, T) VALUES ('" + head + "', 'Creditors', 'Creditors', 2, NULL, 0, 0)");
                db.ExecuteNonQuery(cn, CommandType.Text, "INSERT INTO AcMast (AcMastId, Account, Name, Type, AcParentId, R, T) VALUES ('" + party + "', 'S-1', 'Supplier', 3, '" + head + "', 0, 0)");
            }
            string collector = Unique("#CO");
            InventoryTests.Exec("INSERT INTO AcMast (AcMastId, Account, Name, Type, R, T) VALUES ('" + collector + "', 'C-1', 'Manoj', 3, 0, 0)");
            VoucherDS bill = Typed(NewBill("#4", new DateTime(2026, 6, 1), party, 500m), InventoryTests.BillType("#4", "Purchase"));
            string billId = bill.Tables["Billmast"].Rows[0]["BillmastId"].ToString();
            string refId = Add(bill, "AcRefMast", "RefNo", "INV-9", "BillDt", new DateTime(2026, 6, 1), "BillAmt", 500m, "AcMastId", head, "AcSubId", party, "BillmastId", billId)["AcRefMastId"].ToString();
            Add(bill, "AcRefDet", "AcRefMastId", refId, "RefType", 4, "AcMastId", head, "AcSubId", party, "BillmastId", billId, "Cr", 500m, "VoucherId", bill.Tables["Voucher"].Rows[1][0]);
            Post(bill, EntryEnum.New);
            VoucherDS pay = Typed(NewBill("#2", new DateTime(2026, 6, 20), party, 250m), InventoryTests.BillType("#2", "Payment"));
            string payId = pay.Tables["Billmast"].Rows[0]["BillmastId"].ToString();
            pay.Tables["BillExtra"].Rows[0]["CollectorSubId"] = collector;
            pay.Tables["Narration"].Clear();   // a bill without narration keeps its line in the reference's ledger
            Add(pay, "AcRefDet", "AcRefMastId", refId, "AcMastId", head, "AcSubId", party, "BillmastId", payId, "Dr", 200m, "VoucherId", pay.Tables["Voucher"].Rows[1][0]);
            Add(pay, "AcRefDet", "AcMastId", head, "AcSubId", party, "BillmastId", payId, "Dr", 50m, "VoucherId", pay.Tables["Voucher"].Rows[1][0]);   // on account
            Post(pay, EntryEnum.New);

            AcRefDB acRefDB = new AcRefDB();
            DataTable pending = acRefDB.getAcRefPendingListByParty(head, party).Tables[0];
            Assert.Equal(300m, pending.Rows[0]["Bal"]);
            Assert.Equal("INV-9", pending.Rows[0]["RefNo"]);
            Assert.Equal(-50m, acRefDB.getAcRefPendingOnAcListByParty(head, party).Tables[0].Rows[0]["Bal"]);
            Assert.Equal(-50m, acRefDB.getBalOnAcByParty(head, party));
            Assert.Equal(2, acRefDB.getReccountByAcRefMastId(refId));
            Assert.Equal(party, acRefDB.getPendingList("", "AcRefDet.AcSubId = '" + party + "'").Tables[0].Rows[0]["AcSubId"]);
            DataRow due = acRefDB.getAcRefWiseBalList("AcRefMast.AcSubId = '" + party + "'", "2026-06-30").Tables[0].Rows[0];
            Assert.Equal(300m, due["Bal"]);
            Assert.Equal(29, Convert.ToInt32(due["DiffDays"]));
            Assert.Equal(0, acRefDB.getAcRefBalancedListByParty(head, party).Tables[0].Rows.Count);

            // The reference's ledger (on-account amounts have none), the outstanding by reference with each line's bill type, the pending references.
            DataTable ledger = acRefDB.getAcRefSubLedger("AcRefDet.AcSubId = '" + party + "'", null).Tables[0];
            Assert.Equal(new object[] { 500m, 0m, "Purchase", bill.Tables["Billmast"].Rows[0]["BillNo"] + "Bill of " + party, DBNull.Value },
                new[] { ledger.Rows[0]["Cr"], ledger.Rows[0]["Dr"], ledger.Rows[0]["VcName"], ledger.Rows[0]["Particulars"], ledger.Rows[0]["RepresentativeName"] });
            Assert.Equal(new object[] { 200m, "Payment", "Manoj" }, new[] { ledger.Rows[1]["Dr"], ledger.Rows[1]["VcName"], ledger.Rows[1]["RepresentativeName"] });
            Assert.Equal(2, ledger.Rows.Count);
            DataSet outstanding = acRefDB.getOutStandingLedgerByPartyId("AcRefDet.AcSubId = '" + party + "'");
            DataTable byRef = outstanding.Tables["AcRefParent"];
            Assert.Equal(new object[] { "ON A/C", 50m, "INV-9", 300m }, new[] { byRef.Rows[0]["RefNo"], byRef.Rows[0]["Bal"], byRef.Rows[1]["RefNo"], byRef.Rows[1]["Bal"] });
            DataTable lines = outstanding.Tables["AcRefChild"];
            Assert.Equal(3, lines.Rows.Count);
            Assert.Equal("Purchase", lines.Select("Cr = 500")[0]["VoucherSubType"]);
            Assert.Equal("", lines.Select("Dr = 50")[0]["RefNo"]);
            DataRow pendingRef = (DataRow)Assert.Single(acRefDB.getPendingAcRefList("AcRefMast.AcSubId = '" + party + "'").Tables[0].Rows);
            Assert.Equal(new object[] { "INV-9", 300m, "S-1", "Supplier" }, new[] { pendingRef["RefNo"], pendingRef["Bal"], pendingRef["Account"], pendingRef["Name"] });
            DataTable sums = acRefDB.getPendingList("AcRefSum.AcSubId = '" + party + "'").Tables[0];
            Assert.Equal(new object[] { 300m, "S-1", "Creditors" }, new[] { sums.Select("RefNo = 'INV-9'")[0]["Bal"], sums.Select("RefNo = 'INV-9'")[0]["SubAccount"], sums.Select("RefNo = 'INV-9'")[0]["Account"] });
            Assert.Equal(-50m, sums.Select("RefNo IS NULL")[0]["Bal"]);
        }

        /// <summary>The bill and its lines of a bill type.</summary>
        private static VoucherDS Typed(VoucherDS ds, string type)
        {
            ds.Tables["Billmast"].Rows[0]["VcTypeSubId"] = type;
            foreach (DataRow row in ds.Tables["Voucher"].Rows)
                row["VcTypeSubId"] = type;
            return ds;
        }

        [Fact]
        public void EntryModeAndUncheckedBillsAreListedForAuthorisation()
        {
            VoucherDS ds = NewBill("#1", new DateTime(2026, 6, 7), Unique("P"), 60m);
            string id = ds.Tables["Billmast"].Rows[0]["BillmastId"].ToString();
            ds.Tables["Billmast"].Rows[0]["NoMastId"] = NewSeries();
            ds.Tables["Billmast"].Rows[0]["Vcno"] = 0;
            Assert.True(new VoucherDB().postEntryMode(ds, EntryEnum.New, 10));
            AuthenticationLstDB authen = new AuthenticationLstDB();
            Assert.Equal(1, authen.getTotAcAuthenMast("BillmastId = '" + id + "'"));
            Assert.Null(new VoucherDB().getByBillNo("RC1" + id));

            VoucherDS posted = NewBill("#1", new DateTime(2020, 1, 2), Unique("P"), 60m);
            string postedId = posted.Tables["Billmast"].Rows[0]["BillmastId"].ToString();
            Post(posted, EntryEnum.New);
            Assert.Equal(1, Scalar("SELECT COUNT(*) FROM PostBillMast WHERE BillmastId = '" + postedId + "'"));
            new VoucherDB().lockAllTransactions("2020-01-31", "#ALL");
            Assert.Equal("#ADMIN", Scalar("SELECT UcId FROM Billmast WHERE BillmastId = '" + postedId + "'"));
            Assert.Equal(0, Scalar("SELECT COUNT(*) FROM PostBillMast WHERE BillmastId = '" + postedId + "'"));
        }
    
        [Fact]
        public void CancelledDeletedAndAuthorisationListsNameTheMenuAndBillType()
        {
            string menu = Unique("#MI"), type = Unique("#VT"), clerk = Unique("#AU");
            InventoryTests.Exec("INSERT INTO AppUser (AppUserID, AppUserName, R, T) VALUES ('" + clerk + "', 'Clerk " + clerk + "', 0, 0)");
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                db.ExecuteNonQuery(cn, CommandType.Text, "INSERT INTO MenuItem (MenuItemID, MenuName, FormId, AuthenticationModule, R, T) VALUES ('" + menu + "', 'Receipt', 'Receipt', '1', 0, 0)");
                db.ExecuteNonQuery(cn, CommandType.Text, "INSERT INTO AllMast (AllMastId, Name, Pfix, Type, R, T) VALUES ('" + type + "', 'Cash receipt', 'CR', 2, 0, 0)");
                db.ExecuteNonQuery(cn, CommandType.Text, "INSERT INTO BillTypeSet (BillTypeSetId, AllMastId, R, T) VALUES ('" + type + "S', '" + type + "', 0, 0)");
            }
            VoucherDS cancelled = NewBill("#1", new DateTime(2026, 6, 8), Unique("P"), 40m), deleted = NewBill("#1", new DateTime(2026, 6, 8), Unique("P"), 40m);
            foreach (VoucherDS ds in new[] { cancelled, deleted })
            {
                ds.Tables["Billmast"].Rows[0]["VcTypeSubId"] = type;
                ds.Tables["Billmast"].Rows[0]["mid"] = menu;
                ds.Tables["LogMast"].Rows[0]["mid"] = menu;
                ds.Tables["Billmast"].Rows[0]["uid"] = clerk;
                Post(ds, EntryEnum.New);
            }
            string cId = cancelled.Tables["Billmast"].Rows[0]["BillmastId"].ToString(), dId = deleted.Tables["Billmast"].Rows[0]["BillmastId"].ToString();
            VoucherDS c = Fill(cId);
            c.Tables["Billmast"].Rows[0]["T"] = 1;
            new CancelRuleDB().post(c, "Billmast", "BillmastId", "UPDATE Voucher SET T = 1 WHERE BillmastId = '" + cId + "'");
            VoucherDS d = Fill(dId);
            d.Tables["Billmast"].Rows[0]["R"] = 5;
            Post(d, EntryEnum.Delete);

            CancelRuleDB cancelRuleDB = new CancelRuleDB();
            DataRow listed = cancelRuleDB.getCancelTranMastlst("CanceledBillMast.BillmastId = '" + cId + "'").Tables[0].Rows[0];
            Assert.Equal("Cash receipt", listed["VcTypeSubName"]);
            Assert.Equal("Receipt", listed["MenuName"]);
            Assert.Empty(cancelRuleDB.getCancelTranMastlst("CanceledBillMast.BillmastId = '" + dId + "'").Tables[0].Rows);
            Assert.Single(cancelRuleDB.getDeletedTranMastlst("DeletedBillMast.BillmastId = '" + dId + "'").Tables[0].Rows);
            Assert.Single(new AuthenticationLstDB().getAuthenMastlst("FactTableId = '" + cId + "'").Tables[0].Rows);

            // The audit trail of the deleted bill, with its menu and user; the menus that have audit records.
            BackLogDB backLogDB = new BackLogDB();
            DataRow log = backLogDB.getBackLogLstByCondi("BackLog.FactId = '" + dId + "' AND BackLog.LogFlag = 1").Tables[0].Rows[0];
            Assert.Equal(new object[] { "Delete", "Receipt", "Clerk " + clerk }, new[] { log["LogType"], log["MenuName"], log["AppUserName"] });
            Assert.Equal(2, backLogDB.getBackLogLstByCondi("BackLog.FactId = '" + dId + "'").Tables[0].Rows.Count);   // the entry and the delete
            Assert.Equal(4, backLogDB.getBackLogList().Tables[0].Select("FactId IN ('" + cId + "', '" + dId + "')").Length);
            Assert.Single(backLogDB.getMenuItemListFromBacklog().Tables[0].Select("MenuItemID = '" + menu + "'"));
        }

        [Fact]
        public void BillIsReadBackWithItsPartyAndMemberNumber()
        {
            string head = Unique("#H"), party = Unique("#S"), member = Unique("PM");
            InventoryTests.Exec("INSERT INTO AcMast (AcMastId, Account, Type, Pfix, R, T) VALUES ('" + head + "', 'Savings', 2, 'SB ', 0, 0)");
            InventoryTests.Exec("INSERT INTO PartyMast (PartyMastId, Name, MemberNo, R, T) VALUES ('" + member + "', 'Ravi', 'MEM-5', 0, 0)");
            InventoryTests.Exec("INSERT INTO AcMast (AcMastId, Account, Name, Type, AcParentId, Pfix, Pzero, Vcno, Sfix, PartyMastId, R, T) "
                + "VALUES ('" + party + "', 'SB-7', 'Ravi', 3, '" + head + "', 'M', '00', 7, 'X', '" + member + "', 0, 0)");
            VoucherDS ds = NewBill("#1", new DateTime(2026, 6, 9), party, 100m);
            DataRow line = ds.Tables["Voucher"].Rows[1];
            line["AcMastId"] = head;
            line["AcHeadId"] = head;
            string id = ds.Tables["Billmast"].Rows[0]["BillmastId"].ToString();
            Add(ds, "Voucher", "BillmastId", id, "Dt", new DateTime(2026, 6, 9), "VcTypeId", "#1", "AcMastId", "#IS", "Dr", 0m, "Cr", 0m);
            Post(ds, EntryEnum.New);

            // The #IS line is left out; the party's number is the head's prefix, then its own prefix, zeros, number and suffix.
            DataTable bill = new VoucherDB().getByBillID(id).Tables[0];
            Assert.Equal(2, bill.Rows.Count);
            Assert.Equal("#C", bill.Rows[0]["acmastid"]);
            Assert.Equal("", bill.Rows[0]["Pmno"]);
            Assert.Equal("SB M007X", bill.Rows[1]["acno"]);
            Assert.Equal("Savings", bill.Rows[1]["achead"]);
            Assert.Equal("SB-7", bill.Rows[1]["AccNo"]);
            Assert.Equal("Ravi", bill.Rows[1]["PartyName"]);
            Assert.Equal("MEM-5", bill.Rows[1]["Pmno"]);
            Assert.Equal("Bill of " + party, bill.Rows[1]["narration"]);

            // The print data: the lines on ledgers (the head, not the unlisted cash account), with the party's name in the print language.
            InventoryTests.Exec("INSERT INTO AcMastK (AcMastKId, AcMastId, Lang, NameK, R, T) VALUES ('" + party + "K', '" + party + "', 'ML', 'Ravi ML', 0, 0)");
            Settings.generalSetting.lang = "ML";
            try
            {
                DataTable print = new VoucherDB().getVoucherTranPrintData("Billmast.BillmastId = '" + id + "'", null).Tables[0];
                Assert.Single(print.Rows);
                Assert.Equal("SB-7", print.Rows[0]["CtrlAccount"]);
                Assert.Equal("Ravi ML", print.Rows[0]["NameK"]);
                Assert.Equal(100m, print.Rows[0]["Cr"]);
            }
            finally
            {
                Settings.generalSetting.lang = string.Empty;
            }

            // The provision print of a bill: its lines on ledgers with the party's Kannada name, whatever the print language.
            InventoryTests.Exec("INSERT INTO AcMastK (AcMastKId, AcMastId, Lang, NameK, R, T) VALUES ('" + party + "N', '" + party + "', 'KN', 'Ravi KN', 0, 0)");
            DataRow prov = (DataRow)Assert.Single(new ProvTranDB().getProvisionPrintData(id, null).Tables[0].Rows);
            Assert.Equal(new object[] { "SB-7", "Savings", "SB ", "Ravi KN", "Bill of " + party, 100m },
                new[] { prov["CtrlAccount"], prov["Account"], prov["CtrlAcPfix"], prov["NameK"], prov["Narration"], prov["Cr"] });
        }

        private static string NewMenu()
        {
            string menu = Unique("#MI");
            InventoryTests.Exec("INSERT INTO MenuItem (MenuItemID, MenuName, FormId, AuthenticationModule, R, T) VALUES ('" + menu + "', 'Cash book', 'CashBook', '1', 0, 0)");
            return menu;
        }

        [Fact]
        public void BillsWaitingForTheCashierOrAuthorisationAreListed()
        {
            string menu = NewMenu(), receipt = InventoryTests.BillType("#1", "Cash receipt"), payment = InventoryTests.BillType("#2", "Cash payment");
            string[] ids = new string[3];
            int[] flags = { -1, 0, 0 };   // a receipt waiting for the cashier, one already passed, a payment
            for (int i = 0; i < 3; i++)
            {
                VoucherDS ds = NewBill(i < 2 ? "#1" : "#2", new DateTime(2026, 6, 10), Unique("P"), 30m);
                DataRow bill = ds.Tables["Billmast"].Rows[0];
                bill["VcTypeSubId"] = i < 2 ? receipt : payment;
                bill["mid"] = menu;
                bill["T"] = flags[i];
                ids[i] = bill["BillmastId"].ToString();
                Post(ds, EntryEnum.New);
            }
            string condi = "CashierVerify.BillmastId IN ('" + string.Join("', '", ids) + "')";
            AuthenticationLstDB authen = new AuthenticationLstDB();
            DataTable pending = authen.getCashierVeifyList(condi).Tables[0];
            Assert.Equal(2, pending.Rows.Count);
            Assert.Equal("Cash receipt", pending.Select("BillmastId = '" + ids[0] + "'")[0]["VcTypeSubName"]);
            Assert.Equal("Cash book", pending.Select("BillmastId = '" + ids[2] + "'")[0]["MenuName"]);
            Assert.Equal(2, authen.getTotPendingCashierVerify(condi));
            // Posted and not yet verified: the passed receipt and the payment; the receipt at the cashier is not posted yet.
            DataTable unverified = authen.getAcPostlist(condi.Replace("CashierVerify", "PostBillMast")).Tables[0];
            Assert.Equal(2, unverified.Rows.Count);
            Assert.Empty(unverified.Select("BillmastId = '" + ids[0] + "'"));

            VoucherDS entered = NewBill("#1", new DateTime(2026, 6, 10), Unique("P"), 30m);
            entered.Tables["Billmast"].Rows[0]["VcTypeSubId"] = receipt;
            entered.Tables["Billmast"].Rows[0]["mid"] = menu;
            entered.Tables["Billmast"].Rows[0]["Un"] = "clerk";
            Assert.True(new VoucherDB().postEntryMode(entered, EntryEnum.New, 10));
            DataRow proposed = authen.getAcAuthenMastlst("AuthenBillMast.BillmastId = '" + entered.Tables["Billmast"].Rows[0]["BillmastId"] + "'").Tables[0].Rows[0];
            Assert.Equal("Cash receipt", proposed["VcTypeSubName"]);
            Assert.Equal("clerk", proposed["UN"]);
            Assert.Equal("VERIFY", proposed["AUTHSTATUS"]);

            InventoryTests.Exec("INSERT INTO UndoRule (UndoRuleId, FactId, FactMid, Reason, Un, R, T, EDT) VALUES ('" + ids[1] + "U', '" + ids[1] + "', '" + menu + "', 'Wrong head', 'admin', 0, 0, GETDATE())");
            DataRow undone = authen.getUndoRulelst("UndoRule.FactId = '" + ids[1] + "'").Tables[0].Rows[0];
            Assert.Equal("Wrong head", undone["Reason"]);
            Assert.Equal("CashBook", undone["FormID"]);
        }

        [Fact]
        public void MastersWaitingForAuthorisationAreCountedAndDetailed()
        {
            string head = AccountMasterTests.NewAccount(AccountMasterTests.Uniq("Deposits"), 2, AccountMasterTests.NewAccount(AccountMasterTests.Uniq("Members"), 1, "#ROOT"));
            string series = AccountMasterTests.NewSeries("LS", "DP");
            SubAccountDS waiting = AccountMasterTests.SubAccount(head, series, AccountMasterTests.Uniq("Asha")), posted = AccountMasterTests.SubAccount(head, series, AccountMasterTests.Uniq("Mini"));
            Assert.True(new SubAccountDB().postEntryMode(waiting, EntryEnum.New, 10));
            Assert.True(new SubAccountDB().post(posted, EntryEnum.New));
            AuthenticationLstDB authen = new AuthenticationLstDB();
            Assert.Equal(1, authen.getTotAcAuthenAcMast("AcParentId = '" + head + "'"));
            string party = Unique("PM");
            InventoryTests.Exec("INSERT INTO PartyMast (PartyMastId, PartyNo, Name, R, T) VALUES ('" + party + "', 'P-1', 'Asha', 10, 0)");
            InventoryTests.Exec("INSERT INTO PartyMast (PartyMastId, PartyNo, Name, R, T) VALUES ('" + party + "L', 'P-2', 'Asha', 0, 0)");
            Assert.Equal(1, authen.getTotAcAuthenPartyMast("PartyMastId LIKE '" + party + "%'"));

            // The rules that a change waiting for authorisation answered, with their names; a change through a menu without authorisation has none.
            string menu = NewMenu(), rule = Unique("#CM");
            VoucherDS bill = NewBill("#1", new DateTime(2026, 6, 11), Unique("P"), 10m), plain = NewBill("#1", new DateTime(2026, 6, 11), Unique("P"), 10m);
            bill.Tables[LogMast.TABLE].Rows[0]["mid"] = menu;
            Post(bill, EntryEnum.New);
            Post(plain, EntryEnum.New);
            InventoryTests.Exec("INSERT INTO ConfigMast (ConfigMastID, ConfigName, ErrorMessage, R, T) VALUES ('" + rule + "', 'Cash limit', 'Cash over 10,000', 0, 0)");
            foreach (VoucherDS ds in new[] { bill, plain })
                InventoryTests.Exec("INSERT INTO LogDet (LogDetId, LogMastId, FactTableId, ConfigMastId, Response, Remark, R, T) VALUES ('" + ds.Tables[LogMast.TABLE].Rows[0]["LogMastId"]
                    + "D', '" + ds.Tables[LogMast.TABLE].Rows[0]["LogMastId"] + "', '" + ds.Tables["Billmast"].Rows[0]["BillmastId"] + "', '" + rule + "', 'Y', 'Approved by phone', 0, 0)");
            DataRow[] details = authen.getAuthenDetlst().Tables[0].Select("ConfigMastId = '" + rule + "'");
            Assert.Single(details);
            Assert.Equal("Cash limit", details[0]["Name"]);
            Assert.Equal("Cash over 10,000", details[0]["ErrorMessage"]);

            // Photos and signatures waiting for verification are kept in the second database.
            InventoryTests.Exec("INSERT INTO DACompany_P.dbo.PhotoMast (PhotoMastId, PartyMastId, PartyNo, Name, ImageCode, R, T, EDT) VALUES ('" + party + "P', '" + party + "', 'P-1', 'Asha', 'P', 0, 0, '2026-06-01')");
            InventoryTests.Exec("INSERT INTO DACompany_P.dbo.PhotoMast (PhotoMastId, PartyMastId, PartyNo, Name, ImageCode, R, T, EDT) VALUES ('" + party + "S', '" + party + "', 'P-1', 'Asha', 'S', 0, 0, '2026-06-02')");
            DataTable photos = authen.getPhotoSignAuthList("PartyMastId = '" + party + "'").Tables[0];
            Assert.Equal(new object[] { "SIGN", "PHOTO" }, new[] { photos.Rows[0]["ImageType"], photos.Rows[1]["ImageType"] });
            Assert.Equal("ShareUI.PhotoMastDetail", photos.Rows[0]["FormId"]);
        }
    }
}
