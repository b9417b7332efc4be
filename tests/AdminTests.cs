using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Common;
using DataAccess.RDBMS;
using Xunit;
using static DataAccess.Tests.StandIn;

namespace DataAccess.Tests
{
    /// <summary>Jobs 85-91: maintenance, health, upgrades, licence records, support calls, the RDBMS layer and TestDB.</summary>
    [Collection("db")]
    public class AdminTests
    {
        /// <summary>
        /// The StandIn fixture comes from xUnit's "db" collection. It is shared with the other
        /// classes in that collection, so their tests never run in parallel with these.
        /// </summary>
        public AdminTests(StandIn standIn)
        {
            StandIn.LogIn();
        }

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens or quotes, so ids built on it can go
        /// straight into the SQL text.
        /// </summary>
        private static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        [Fact]
        public void MaintenancePurgesDeletedRowsOnly()
        {
            string id = NewId();
            // MetaColId is the id with R appended, for example id + "10". Only the rows with R 0
            // and 10 are expected to survive the purge.
            foreach (int r in new[] { 0, 2, 5, 10 })
                AdminReportTests.Sql("INSERT INTO Metacol (MetaColId, AllMastId, R) VALUES ('" + id + r + "', '" + id + "', " + r + ")");
            MaintenanceDB maintenanceDB = new MaintenanceDB();
            maintenanceDB.reorganizeandreindex();
            maintenanceDB.deleteDeletedRecords();
            Assert.Equal(new[] { 0, 10 }, new DALHelper().excuteAnySqlCommandString("SELECT R FROM Metacol WHERE AllMastId = '" + id + "' ORDER BY R")
                .Tables[0].Rows.Cast<DataRow>().Select(row => (int)row["R"]));

            // the audit trail of a modified master is cleaned by a filter, in the _P database
            ReportDS rpt = new ReportDS();
            string rptId = (string)AdminReportTests.AddRow(rpt, "GQRptMast", "GQRptMastId", null, "ReportName", AdminReportTests.Unique("Audited"))["GQRptMastId"];
            new ReportDB().post(rpt, EntryEnum.New);
            rpt.Tables["GQRptMast"].Rows[0]["Remark"] = "changed";
            new ReportDB().post(rpt, EntryEnum.Modify);
            // This reads the _P database by its three-part name, so that database must be on the
            // same server as DefaultDB.
            string count = "SELECT COUNT(*) FROM DACompany_P.dbo.BackLog WHERE FactId = '" + rptId + "'";
            Assert.Equal(2, Scalar(count));   // New and Modify each leave a before-image
            // The argument is a bare SQL filter on BackLog columns. This one removes both
            // before-images of this report only.
            maintenanceDB.cleanBackLog("FactId = '" + rptId + "'");
            Assert.Equal(0, Scalar(count));

            // the generic-master tree is rebuilt with a row per ancestor, nearest first
            AdminReportTests.Sql("INSERT INTO AllMast (AllMastId, AllParentId) VALUES ('" + id + "g', '')");
            // This builds a chain of three, g <- p <- c, where g's empty AllParentId marks the
            // top. c then gets SlNo 1 for p and SlNo 2 for g.
            AdminReportTests.Sql("INSERT INTO AllMast (AllMastId, AllParentId) VALUES ('" + id + "p', '" + id + "g')");
            AdminReportTests.Sql("INSERT INTO AllMast (AllMastId, AllParentId) VALUES ('" + id + "c', '" + id + "p')");
            maintenanceDB.rebuildAllTree();
            Assert.Equal(new[] { "1:" + id + "p", "2:" + id + "g" }, new DALHelper().excuteAnySqlCommandString("SELECT SlNo, AllParentId FROM AllList WHERE AllMastId = '" + id + "c' ORDER BY SlNo")
                .Tables[0].Rows.Cast<DataRow>().Select(row => row[0] + ":" + row[1]));

            // so is the account tree, for live accounts only, whatever AcList held before
            foreach (string account in new[] { "g',''", "p','" + id + "g'", "c','" + id + "p'", "x','" + id + "p'" })
                AdminReportTests.Sql("INSERT INTO AcMast (AcMastId, AcParentId, R) VALUES ('" + id + account + ", " + (account[0] == 'x' ? 5 : 0) + ")");
            // In the loop above, each string splices the suffix and the parent into VALUES.
            // "c','<id>p'" gives AcMastId <id>c with parent <id>p, and only the x row gets R 5.
            // This stale '#OLD' row must not survive rebuildAcTree.
            AdminReportTests.Sql("INSERT INTO AcList (AcListId, AcParentId, AcMastId, SlNo) VALUES ('" + id + "stale', '#OLD', '" + id + "c', 1)");
            maintenanceDB.rebuildAcTree();
            Assert.Equal(new[] { "1:" + id + "p", "2:" + id + "g" }, new DALHelper().excuteAnySqlCommandString("SELECT SlNo, AcParentId FROM AcList WHERE AcMastId = '" + id + "c' ORDER BY SlNo")
                .Tables[0].Rows.Cast<DataRow>().Select(row => row[0] + ":" + row[1]));
            // The account with R 5 gets no AcList rows, even though its parent is live.
            Assert.Equal(0, Scalar("SELECT COUNT(*) FROM AcList WHERE AcMastId = '" + id + "x'"));
        }

        /// <summary>
        /// This reads the first Billmast row, so the dataset's header must be its first Billmast
        /// row.
        /// </summary>
        private static string BillId(VoucherDS ds)
        {
            return (string)ds.Tables["Billmast"].Rows[0]["BillmastId"];
        }

        [Fact]
        public void RebuildsBringLinesAndStockBackInLineWithTheirBill()
        {
            string item = InventoryTests.NewItem(TransactionTests.Unique("Rivet"), TransactionTests.Unique("R")), stockOf = "ItMastId = '" + item + "'";
            // The purchase is 10 at 50 = 500 and the sale 4 at 70 = 280, so the stock after both
            // is 10 - 4 = 6.
            VoucherDS buy = TransactionTests.NewBill("#4", new DateTime(2026, 7, 1), TransactionTests.Unique("P"), 500m, item, 10, 50);
            TransactionTests.Post(buy, EntryEnum.New);
            VoucherDS sale = TransactionTests.NewBill("#3", new DateTime(2026, 7, 2), TransactionTests.Unique("P"), 280m, item, 4, 70);
            TransactionTests.Post(sale, EntryEnum.New);

            // the purchase gets a new date and amount on its header and accounting lines only
            VoucherDS edit = TransactionTests.Fill(BillId(buy));
            edit.Tables["Billmast"].Rows[0]["Dt"] = new DateTime(2026, 7, 5);
            edit.Tables["Voucher"].Rows[0]["Dr"] = 600m;
            edit.Tables["Voucher"].Rows[1]["Cr"] = 600m;
            TransactionTests.Post(edit, EntryEnum.Modify);
            // the sale is cancelled by a screen that cancels its accounting lines only
            VoucherDS cancel = TransactionTests.Fill(BillId(sale));
            cancel.Tables["Billmast"].Rows[0]["T"] = 1;
            // The extra statement marks only the sale's Voucher rows. Its stock rows stay as they
            // were until rebuildInventory runs.
            Assert.True(new CancelRuleDB().post(cancel, "Billmast", "BillmastId", "UPDATE Voucher SET T = 1 WHERE BillmastId = '" + BillId(sale) + "'"));

            VoucherDB voucherDB = new VoucherDB();
            ITStockDB itStock = new ITStockDB();
            string buyCondition = "BillmastId = '" + BillId(buy) + "'", onNewDate = "SELECT COUNT(*) FROM Voucher WHERE BillmastId = '" + BillId(buy) + "' AND Dt = '2026-07-05' AND R = 0";
            Assert.Equal(500m, voucherDB.getTotVouchers(buyCondition).Tables[0].Rows[0]["totdr"]);
            Assert.Equal(6m, itStock.getCurrentItStock(stockOf));
            // The stock rows still carry the purchase's first date, so nothing shows on the new
            // date until rebuildInventory runs.
            Assert.Equal(0m, itStock.getItAcStock(stockOf + " AND Dt = '2026-07-05'"));
            MaintenanceDB maintenanceDB = new MaintenanceDB();
            // Before the rebuilds, the books still read 500 and the stock 6. rebuildVoucher gives
            // 600, with two live Voucher rows on the new date. The cancelled sale then drops out
            // of rebuildInventory, so the stock becomes 10, all dated 7/5.
            maintenanceDB.rebuildVoucher();
            Assert.Equal(600m, voucherDB.getTotVouchers(buyCondition).Tables[0].Rows[0]["totdr"]);
            Assert.Equal(2, Scalar(onNewDate));
            maintenanceDB.rebuildInventory();
            Assert.Equal(10m, itStock.getCurrentItStock(stockOf));
            Assert.Equal(10m, itStock.getItAcStock(stockOf + " AND Dt = '2026-07-05'"));

            // a purchase deleted by its header alone leaves the books and the stock at the rebuilds
            VoucherDS del = TransactionTests.Fill(BillId(buy));
            // Only the header gets R 5. The stock keeps the purchase's 10 until both rebuilds run,
            // and then the purchase has no accounting lines and the stock is 0.
            del.Tables["Billmast"].Rows[0]["R"] = 5;
            TransactionTests.Post(del, EntryEnum.Delete);
            Assert.Equal(10m, itStock.getCurrentItStock(stockOf));
            maintenanceDB.rebuildVoucher();
            maintenanceDB.rebuildInventory();
            Assert.Equal(0, voucherDB.getNumberOfAcTransactions(buyCondition));
            Assert.Equal(0m, itStock.getCurrentItStock(stockOf));
        }

        [Fact]
        public void CurrentStockFollowsTheLotsItemAndUnusedBatchesAreCleared()
        {
            string wrong = InventoryTests.NewItem(TransactionTests.Unique("Washer"), TransactionTests.Unique("W")), right = InventoryTests.NewItem(TransactionTests.Unique("Washer"), TransactionTests.Unique("W"));
            VoucherDS buy = TransactionTests.NewBill("#4", new DateTime(2026, 7, 1), TransactionTests.Unique("P"), 500m, wrong, 10, 50);
            TransactionTests.Post(buy, EntryEnum.New);
            TransactionTests.Post(TransactionTests.NewBill("#3", new DateTime(2026, 7, 2), TransactionTests.Unique("P"), 280m, wrong, 4, 70), EntryEnum.New);
            // the item of the purchase is corrected on the purchase; the sale made from its lot still names the old one
            VoucherDS edit = TransactionTests.Fill(BillId(buy));
            // The item is changed in all three tables so the whole purchase moves to the right
            // item. The sale's rows still name the wrong one.
            foreach (string table in new[] { "ItRefMast", "BillDet", "ItRefDet" })
                edit.Tables[table].Rows[0]["ItMastId"] = right;
            TransactionTests.Post(edit, EntryEnum.Modify);
            ITStockDB itStock = new ITStockDB();
            // Before the reset, the wrong item shows only the sale's outflow of 4. resetCurItem
            // moves each movement to its lot's item, so wrong becomes 0 and right becomes 10 - 4 =
            // 6.
            Assert.Equal(-4m, itStock.getCurrentItStock("ItMastId = '" + wrong + "'"));
            new MaintenanceDB().resetCurItem();
            Assert.Equal(0m, itStock.getCurrentItStock("ItMastId = '" + wrong + "'"));
            Assert.Equal(6m, itStock.getCurrentItStock("ItMastId = '" + right + "'"));

            // lots of a batch item that no movement uses are cleared; a used lot and a plain item's lot stay
            AdminReportTests.Sql("UPDATE ItMast SET IsBatch = 1 WHERE ItMastId = '" + right + "'");
            // Deleting every ItRefDet row before posting leaves both new lots with no movement.
            // Only the right item is a batch item.
            VoucherDS unused = TransactionTests.NewBill("#4", new DateTime(2026, 7, 3), TransactionTests.Unique("P"), 100m, right, 2, 50, wrong, 2, 50);
            foreach (DataRow row in unused.Tables["ItRefDet"].Select())
                row.Delete();
            TransactionTests.Post(unused, EntryEnum.New);
            string lots = "SELECT COUNT(*) FROM ItRefMast WHERE ItMastId IN ('" + right + "', '" + wrong + "')";
            Assert.Equal(3, Scalar(lots));
            new MaintenanceDB().clearUnUsedBatch();
            // Three lots becomes two. The unused lot of the batch item is cleared. The unused lot
            // of the non-batch item stays, and so does the purchase lot the sale draws on.
            Assert.Equal(2, Scalar(lots));
            Assert.Equal(0, Scalar("SELECT COUNT(*) FROM ItRefMast WHERE ItMastId = '" + right + "' AND BillmastId = '" + BillId(unused) + "'"));
        }

        [Fact]
        public void RepairMovesTheCountersPastTheIdsInUse()
        {
            PinMastDS ds = new PinMastDS();
            // The fourth AddRow argument is the row's TNo, which is read back at the end.
            DataRow row = AdminReportTests.AddRow(ds, PinMast.TABLE, PinMast.PINMASTID_FLD, TranDB.getTranNo(), "PinCode", "680002", "Post", "Repair " + NewId());
            new PinMastDB().post(ds, EntryEnum.New);
            // a restore brings back an older Control
            AdminReportTests.Sql("UPDATE Control SET LastNo = 0 WHERE ControlID IN ('PinMast', 'TNO')");
            // The counters must end up past the largest ids in use. The comparison is ordinal
            // because the ids are compared as strings, not as numbers.
            new MaintenanceDB().repaireDB();
            Assert.True(string.CompareOrdinal(new ControlDB().NewPrimaryId(PinMast.TABLE), (string)Scalar("SELECT MAX(PinMastId) FROM PinMast")) > 0);
            Assert.True(string.CompareOrdinal(TranDB.getTranNo(), (string)row["TNo"]) > 0);
        }

        [Fact]
        public void AuditTrailIsBrowsedByMenuAndUserAndPurged()
        {
            string id = NewId(), user = "#U" + id, menu = "#M" + id, post = "Audit " + id;
            AdminReportTests.Sql("INSERT INTO AppUser (AppUserID, AppUserName) VALUES ('" + user + "', 'Auditor " + id + "')");
            AdminReportTests.Sql("INSERT INTO MenuItem (MenuItemID, MenuName) VALUES ('" + menu + "', 'PIN codes " + id + "')");
            // Settings.userInfo.userId is static. The log rows take this user, which is why
            // AppUserName resolves below.
            Settings.userInfo.userId = user;
            PinMastDS ds = new PinMastDS();
            // The "mid" column carries the menu id that the log rows are listed by.
            string pinId = (string)AdminReportTests.AddRow(ds, PinMast.TABLE, PinMast.PINMASTID_FLD, TranDB.getTranNo(), "PinCode", "680001", "Post", post, "mid", menu)[PinMast.PINMASTID_FLD];
            PinMastDB pinMastDB = new PinMastDB();
            pinMastDB.post(ds, EntryEnum.New);
            ds = new PinMastDS();
            pinMastDB.fillByID(ds, pinId);
            ds.Tables[PinMast.TABLE].Rows[0]["Post"] = post + " North";
            pinMastDB.post(ds, EntryEnum.Modify);
            ds = new PinMastDS();
            pinMastDB.fillByID(ds, pinId);
            ds.Tables[PinMast.TABLE].Rows[0]["R"] = 2;
            pinMastDB.post(ds, EntryEnum.Delete);

            BackLogDB backLogDB = new BackLogDB();
            DataRow[] log = backLogDB.getBackLogLstByCondi("BackLog.FactId = '" + pinId + "'").Tables[0].Rows.Cast<DataRow>().ToArray();
            // The types are sorted so the check does not depend on the order the rows come back
            // in.
            Assert.Equal(new[] { "Delete", "Modification", "Modification" }, log.Select(r => (string)r["LogType"]).OrderBy(t => t));
            Assert.All(log, r => Assert.Contains("PIN codes " + id, r.ItemArray));   // the menu's name (column MenuName)
            Assert.All(log, r => Assert.Equal("Auditor " + id, r["AppUserName"]));
            // LogFlag 1 marks the delete's entry. Its xmlDs holds the row as the Modify left it,
            // hence " North".
            Assert.Contains(post + " North", (string)log.Single(r => 1.Equals(r["LogFlag"]))["xmlDs"]);   // the before-image of the delete
            Assert.Equal(3, backLogDB.getBackLogList().Tables[0].Rows.Cast<DataRow>().Count(r => pinId.Equals(r["FactId"])));
            Assert.Single(backLogDB.getMenuItemListFromBacklog().Tables[0].Rows.Cast<DataRow>(), r => menu.Equals(r["MenuItemID"]));
            Assert.ThrowsAny<Exception>(() => backLogDB.getBackLogLstByCondi("NoSuchColumn = 1"));   // a bad condition is reported

            // This filter keeps the two Modification entries and removes only the delete's entry.
            new MaintenanceDB().cleanBackLog("FactId = '" + pinId + "' AND LogFlag = 1");
            Assert.Equal(new[] { "Modification", "Modification" }, backLogDB.getBackLogLstByCondi("BackLog.FactId = '" + pinId + "'").Tables[0].Rows.Cast<DataRow>().Select(r => r["LogType"]));
        }

        [Fact]
        public void HealthAndSchedulersAreReported()
        {
            DALHelper helper = new DALHelper();
            // The test database has never been backed up or restored, so these are empty.
            Assert.Equal(string.Empty, helper.getLastBackUpDate());
            Assert.Equal(string.Empty, helper.getLastBackUpLogDate("DACompany"));
            Assert.Empty(helper.getDbRestoreStatus("DACompany").Tables[0].Rows);
            Assert.Equal("ONLINE", helper.getDataBaseStatus());
            Assert.Equal("ONLINE", helper.getPhotoDataBaseStatus());
            Assert.True(helper.getDataBaseSize("DACompany") >= 0);
            Assert.NotEqual("None..", helper.getDataBaseLogSize("DACompany"));
            // An unknown database gives the "None.." text, not an exception.
            Assert.Equal("None..", helper.getDataBaseLogSize("NoSuchDb"));
            Assert.Matches(@"^\d+\.\d", helper.getSQLServerVersion());
            Assert.NotEqual(string.Empty, helper.getSQLServerEdition());
            Assert.Equal("Execution successfully completed", helper.getDBCC_CheckDB("DACompany"));
            Assert.Equal("Execution successfully completed", helper.getDBCC_FREEPROCCACHE("DACompany"));
            Assert.Equal("Execution successfully completed", helper.getDBCC_DROPCLEANBUFFERS("DACompany"));
            // A DBCC failure is returned as text naming the database instead of being thrown.
            Assert.Contains("NoSuchDb", helper.getDBCC_CheckDB("NoSuchDb"));   // an error comes back as text

            decimal before = helper.getCheckSumOfTable("dbo.GQOperator");
            // The checksum is the same with or without the schema prefix.
            Assert.Equal(before, helper.getCheckSumOfTable("GQOperator"));
            string id = NewId();
            AdminReportTests.Sql("INSERT INTO ScheduleMast (ScheduleMastId, Name, Status) VALUES ('" + id + "', 'Backup', 'Running')");
            AdminReportTests.Sql("INSERT INTO SMSMast (SMSMastId, Name, LastExDt) VALUES ('" + id + "', 'Reminders', '2026-05-02 10:30')");
            Assert.Equal("Running", helper.getScheduleStatus(id));
            Assert.Equal(new DateTime(2026, 5, 2, 10, 30, 0), DateTime.Parse(helper.getLastScheduleRunDt(id)));
            Assert.Equal(string.Empty, helper.getScheduleStatus("no such schedule"));
        }

        [Fact]
        public void UpgradeChecksReadTheSchema()
        {
            VersionTestDB versionTestDB = new VersionTestDB();
            SupportLogDS probe = new SupportLogDS();
            string id = (string)AdminReportTests.AddRow(probe, "SupportLog", "SupportLogId", "000000000001")["SupportLogId"];
            Assert.True(versionTestDB.insertAndTestDataSet(probe));
            // insertAndTestDataSet reports true yet keeps nothing.
            Assert.Equal(0, Scalar("SELECT COUNT(*) FROM SupportLog WHERE SupportLogId = '" + id + "'"));   // rolled back
            probe.Tables[0].Columns.Add("NoSuchColumn");
            // DataRow.SetAdded works only on an Unchanged row, so the first call has to leave the
            // row accepted. Marking the row Added again makes the second call insert it with the
            // column the table lacks.
            probe.Tables[0].Rows[0].SetAdded();
            Assert.Throws<DALException>(() => versionTestDB.insertAndTestDataSet(probe));

            Assert.Contains(versionTestDB.getDBTableList().Tables[0].Rows.Cast<DataRow>(), r => "SupportLog".Equals(r[0]));
            Assert.Contains(versionTestDB.getTableList().Tables[0].Rows.Cast<DataRow>(), r => "InstallerNote".Equals(r[0]));
            Assert.Contains(versionTestDB.getInvalidEDTDescTableList().Tables[0].Rows.Cast<DataRow>(), r => "SupportLog".Equals(r[0]));
            Assert.NotEqual(string.Empty, versionTestDB.getPrimaryKeyCONSTRAINT_NAME("SupportLog"));
            Assert.DoesNotContain(versionTestDB.getForBranchTableList().Tables[0].Rows.Cast<DataRow>(), r => !((string)r[0]).EndsWith("ForBranch", StringComparison.OrdinalIgnoreCase));
            DataTable shape = versionTestDB.getForBranchSourceTable("SupportLog").Tables[0];
            Assert.Empty(shape.Rows);
            Assert.True(shape.Columns.Contains("SupportTeamId"));

            // Only modules whose SoftwareId matches the current software come back, so the
            // '#OTHER' row must be absent.
            Settings.softwareInfo.softwareId = "#SW" + id;
            AdminReportTests.Sql("INSERT INTO SoftwareModule (SoftwareModuleId, SoftwareId, RefDsClassName) VALUES ('" + id + "a', '#SW" + id + "', 'SupportLogDS')");
            AdminReportTests.Sql("INSERT INTO SoftwareModule (SoftwareModuleId, SoftwareId, RefDsClassName) VALUES ('" + id + "b', '#OTHER', 'ReportDS')");
            DataRow[] modules = versionTestDB.getSoftDsModulesAsPerSoftwareID().Tables[0].Rows.Cast<DataRow>().ToArray();
            Assert.Contains(modules, r => (id + "a").Equals(r["SOFTWAREMODULEID"]));
            Assert.DoesNotContain(modules, r => (id + "b").Equals(r["SOFTWAREMODULEID"]));

            OneTimeScriptDB scripts = new OneTimeScriptDB();
            Assert.False(scripts.isScriptUpdated(id + ".sql"));
            AdminReportTests.Sql("INSERT INTO OneTimeScript (OneTimeScriptId, ScriptName) VALUES ('" + id + "', '" + id + ".sql')");
            Assert.True(scripts.isScriptUpdated(id + ".sql"));

            CompanyDB companyDB = new CompanyDB();
            Assert.Null(companyDB.getMajorVer("CompanyId = 'no such company'"));
            Assert.Null(companyDB.getScriptVer("CompanyId = 'no such company'"));
            Assert.NotNull(companyDB.getVersionDt());
        }

        [Fact]
        public void InstallerNoteIsPostedAndRead()
        {
            InstallerNoteDB noteDB = new InstallerNoteDB();
            InstallerNoteDS ds = new InstallerNoteDS();
            string id = (string)AdminReportTests.AddRow(ds, "InstallerNote", "InstallerNoteId", TranDB.getTranNo(), "ModuleId", "#ACC", "DevDesc", "Run the new scripts")["InstallerNoteId"];
            Assert.True(noteDB.post(ds, EntryEnum.New));
            // The last note id is this one only while no other note is posted in between. The
            // serial collection keeps it so.
            Assert.Equal(id, noteDB.getLastInstallerNoteId());
            Assert.Contains(noteDB.getInstallerNoteList().Tables[0].Rows.Cast<DataRow>(), r => id.Equals(r["InstallerNoteId"]));

            InstallerNoteDS back = new InstallerNoteDS();
            noteDB.fillByID(back, id);
            back.Tables["InstallerNote"].Rows[0]["DevDesc"] = "Run the new scripts twice";
            Assert.True(noteDB.post(back, EntryEnum.Modify));
            Assert.Equal("Run the new scripts twice", noteDB.fillDsByID(id).Tables[0].Rows[0]["DevDesc"]);
            Assert.Equal("#ACC", noteDB.getEntityProperty(id).Tables[0].Rows[0]["ModuleId"]);
            Assert.NotEqual(DBNull.Value, noteDB.fillDsByID(id).Tables[0].Rows[0]["EDT"]);
        }

        [Fact]
        public void UnregisteredCompanyIsRefused()
        {
            Assert.Equal(string.Empty, new AmcRenewalDB().getAmcDueDate());
            CompanyDB companyDB = new CompanyDB();
            // These exception types are what the test company's missing licence data produces. The
            // test pins them.
            Assert.Throws<FormatException>(() => companyDB.getUserLmt());
            Assert.Throws<InvalidCastException>(() => companyDB.getMAC_Address());
            Assert.Empty(DALHelper.GetAuthorisedSettings(Environment.MachineName, "001122334455").Tables[0].Rows);

            string userCount = "AppUserID LIKE 'Lmt%'";
            int users = new UserDB().getTotUser(userCount);
            string id = "Lmt" + NewId();
            AdminReportTests.Sql("INSERT INTO AppUser (AppUserID, AppUserName, IsInActive) VALUES ('" + id + "', '" + id + "', 0)");
            AdminReportTests.Sql("INSERT INTO AppUser (AppUserID, AppUserName, IsInActive) VALUES ('" + id + "x', '" + id + "x', 1)");
            // Only the active 'Lmt' user adds to the count. The inactive one with the x suffix
            // does not.
            Assert.Equal(users + 1, new UserDB().getTotUser(userCount));
        }

        [Fact]
        public void SupportCallIsLoggedOnlyWhenNew()
        {
            SupportLogDB supportLogDB = new SupportLogDB();
            SupportLogDS ds = new SupportLogDS();
            // Null goes where the TNo goes, so the first post is refused.
            DataRow row = AdminReportTests.AddRow(ds, SupportLogDS.SupportLog_TABLE, SupportLogDS.SupportLogId_FLD, null,
                "SupportTeamId", new CompanyDB().getSupportTeamId(), "CallDt", new DateTime(2026, 5, 4), "ContactName", "Asha", "Subject", "Printer");
            Assert.Throws<DALException>(() => supportLogDB.post(ds, EntryEnum.New));   // no TNo
            row["TNo"] = TranDB.getTranNo();
            Assert.True(supportLogDB.post(ds, EntryEnum.New));
            string subject = "SELECT Subject FROM SupportLog WHERE SupportLogId = '" + row["SupportLogId"] + "'";
            Assert.Equal("Printer", Scalar(subject));

            row["Subject"] = "Scanner";
            Assert.True(supportLogDB.post(ds, EntryEnum.Modify));
            Assert.Equal("Printer", Scalar(subject));   // only a new call is written
        }

        [Fact]
        public void DatabaseLayerAndDeveloperChecks()
        {
            Assert.Equal("SqlServer", ConfigurationManager.AppSettings["DatabaseType"]);
            BaseClassDB layer = BaseClassHelper.GetRDBMSLayer();
            Assert.IsType<SqlServerDB>(layer);
            string connection = ConfigurationManager.ConnectionStrings["DefaultDB"].ConnectionString;
            using (IDbConnection cn = layer.Connection(connection))
            {
                IDbCommand command = layer.commmand();
                IDataParameter id = new SqlParameter("@id", "#Opt1");
                layer.prepareCmd(command, cn, null, CommandType.Text, "SELECT OperatorSymbol FROM GQOperator WHERE GQOperatorId = @id", new[] { id });
                // '#Opt1' must exist in GQOperator with the symbol "=".
                Assert.Equal("=", layer.cmdExecuteScalar(command));
                DataSet ds = new DataSet();
                layer.FillDataSet(ds, new[] { "GQOperator" }, command);
                Assert.Equal("=", ds.Tables["GQOperator"].Rows[0][0]);
                // An empty command text throws ArgumentNullException.
                Assert.Throws<ArgumentNullException>(() => layer.prepareCmd(layer.commmand(), cn, null, CommandType.Text, string.Empty, null));
            }

            TestDB testDB = new TestDB();
            string cust = NewId();
            // An unknown customer gives an empty string.
            Assert.Equal(string.Empty, testDB.getConStrByCustID(cust));
            AdminReportTests.Sql("INSERT INTO AisCust (AisCustId, ConStr) VALUES ('" + cust + "', '" + connection + "')");
            Assert.Equal(connection, testDB.getConStrByCustID(cust));
            Assert.Equal("#COMPANY", testDB.getCompDetails(connection).Tables[0].Rows[0]["CompanyId"]);
        }
    }
}
