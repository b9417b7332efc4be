using System;
using System.Data;
using Common;
using Xunit;
using static DataAccess.Tests.StandIn;

namespace DataAccess.Tests
{
    /// <summary>Jobs 1-4 and the save path that every post takes, through the real classes.</summary>
    [Collection("db")]
    public class SavePathTests
    {
        private readonly PinMastDB pinMastDB = new PinMastDB();

        public SavePathTests(StandIn standIn)
        {
            StandIn.LogIn();
        }

        /// <summary>
        /// Builds an unsaved New pin row with a fresh key and TNo, both taken when NewPin runs.
        /// Each test passes its own post name, since a second New with the same post is refused.
        /// </summary>
        private static PinMastDS NewPin(string post)
        {
            PinMastDS ds = new PinMastDS();
            DataRow row = ds.Tables[PinMast.TABLE].NewRow();
            row[PinMast.PINMASTID_FLD] = new ControlDB().NewPrimaryId(PinMast.TABLE);
            row["PinCode"] = "6800";
            row[PinMast.POST_FLD] = post;
            row["TNo"] = TranDB.getTranNo();
            row["LocId"] = "#LOC1";
            row["uid"] = "#ADMIN";
            row["R"] = 0;
            row["T"] = 0;
            ds.Tables[PinMast.TABLE].Rows.Add(row);
            return ds;
        }

        private PinMastDS Fill(string id)
        {
            PinMastDS ds = new PinMastDS();
            pinMastDB.fillByID(ds, id);
            return ds;
        }

        [Fact]
        public void OpensAndSwitchesTheCompanyDatabase()
        {
            Assert.True(DataBase.setActiveConnection("DefaultDB"));
            Assert.Equal("DefaultDB", DBConnectionInfo.Instance.KeyName);
            Assert.Equal("DACompany", new DataBase().getDataBaseName());
            Assert.Equal("DACompany_P", new DataBase("OtherDB").getDataBaseName());
            Assert.Equal("127.0.0.1," + StandIn.Port, new DataBase().getDataSourceName());
            Assert.InRange(new DataBase().GetEntrydt(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            // An unknown key throws a plain Exception, not a false return.
            Exception missing = Assert.Throws<Exception>(() => DataBase.setActiveConnection("NoSuchKey"));
            Assert.Contains("Not found in app.config file", missing.Message);
        }

        [Fact]
        public void AllocatesKeysNumbersAndLocksInsideACallersTransaction()
        {
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                // Every call below runs inside this transaction. The Rollback at the end undoes
                // the AcLock insert and the locks.
                IDbTransaction t = cn.BeginTransaction(IsolationLevel.ReadCommitted);
                TranDB.LockTran(db, t);
                string first = TranDB.getTranNo(db, t);
                string second = TranDB.getTranNo();
                // A number taken outside the transaction still sorts after the one taken inside
                // it.
                Assert.True(string.CompareOrdinal(second, first) > 0);

                DataTable ids = new DataTable();
                ids.Columns.Add("AcLockId");
                ids.Rows.Add("#LK1");
                ids.Rows.Add("#LK2");
                // AcceptChanges comes first so that Delete leaves row 2 marked Deleted. Deleting
                // an Added row would drop it from the table. In Edit mode the deleted row's id is
                // still listed.
                ids.AcceptChanges();
                ids.Rows[1].Delete();
                string lockList = new TranDB().getLockIDList(ids, "AcLockId", EntryEnum.Edit);
                Assert.Equal("'#LK1','#LK2'", lockList);
                db.ExecuteNonQuery(t, CommandType.Text, "INSERT INTO AcLock (AcLockId) VALUES ('#LK1')");
                TranDB.lockAcmast(db, t, lockList, "#ADMIN");
                // With a user id given, lockAcmast writes that user into AcLockUId.
                Assert.Equal("#ADMIN", db.ExecuteScalar(t, CommandType.Text, "SELECT AcLockUId FROM AcLock WHERE AcLockId = '#LK1'"));
                TranDB.lockAcmast(db, t, lockList);
                TranDB.lockItMast(db, t, lockList);
                TranDB.lockConsItem(db, t, lockList);
                TranDB.lockAnyMast(db, t, "PinMast", lockList);
                TranDB.lockLocSecByPHID(db, t, "'#LOC1'");
                t.Rollback();
            }
            ControlDB controlDB = new ControlDB();
            controlDB.recreateControl();
            Assert.Equal(1, Scalar("SELECT COUNT(*) FROM Control WHERE ControlID = 'LogMast'"));
            Assert.Equal("", controlDB.getTblPrefix("TNO"));
            string id = controlDB.NewPrimaryId("TstKey");
            Assert.StartsWith("TSTK", id);
            Assert.NotEqual(id, controlDB.NewPrimaryId("TstKey"));
            Assert.Equal(long.Parse(controlDB.newSequenceID("TstSeq")) + 1, long.Parse(controlDB.newSequenceID("TstSeq")));
            try
            {
                // These Settings are static and shared, so the finally block restores them through
                // LogIn even when an assertion fails.
                Settings.locationInfo.isCore = 0;
                Settings.locationInfo.locAcActID = "#BRAC";
                Settings.companyInfo.ActivePHID = "02";
                // With ActivePHID "02" on a location that is not core, keys end in "_2" and small
                // keys start with "2_".
                Assert.EndsWith("_2", controlDB.NewPrimaryId("TstKey"));
                Assert.StartsWith("2_TSTK", controlDB.newPrimaryIDSmall("TstKey"));
            }
            finally
            {
                StandIn.LogIn();
            }
        }

        [Fact]
        public void PassesCallersSqlThrough()
        {
            DALHelper helper = new DALHelper();
            helper.excuteAnyNonQuerySqlCommandString("UPDATE Company SET SupportTeamId = 'TEAM7' WHERE CompanyId = '#COMPANY'");
            DataSet ds = helper.excuteAnySqlCommandString("SELECT SupportTeamId FROM Company WHERE CompanyId = '#COMPANY'");
            Assert.Equal("TEAM7", ds.Tables[0].Rows[0][0]);
            Assert.Equal("#COMPANY", DALHelper.getNextDisplayId("SELECT TOP 1 CompanyId FROM Company ORDER BY CompanyId"));

            SubOrgNoHelperDB orgNo = new SubOrgNoHelperDB();
            ds = orgNo.getIdAndNameByNoOrName("Company", "SELECT CompanyId, CompanyName FROM Company", "CompanyId", "CompanyName", null);
            Assert.Equal("#COMPANY", ds.Tables[0].Rows[0]["CompanyId"]);
            string noOrName;
            orgNo.getListByOrgNoOrName("Comp", "SELECT CompanyId FROM Company WHERE R = 0", "CompanyId", "CompanyName", out noOrName);
            Assert.Equal("CompanyName", noOrName);
            Assert.Equal("TEAM7", new TableReportDB().getRecordByTableName("Company", "CompanyId = '#COMPANY'", "CompanyId", "SupportTeamId").Tables[0].Rows[0][0]);
            Assert.Equal(1, new UserDB().getFingerMastListBySqlCommand("SELECT COUNT(*) FROM BackLog", true).Tables[0].Rows.Count);
            // A failing statement gives false here instead of throwing.
            Assert.False(new UserDB().updateHomeLocSecID("UPDATE NoSuchTable SET X = 1"));
        }

        [Fact]
        public void PostsAndReadsBackAPinCode()
        {
            PinMastDS ds = NewPin("Kodungallur");
            string id = ds.Tables[PinMast.TABLE].Rows[0][PinMast.PINMASTID_FLD].ToString();
            Assert.True(pinMastDB.post(ds, EntryEnum.New));
            DataRow back = Fill(id).Tables[PinMast.TABLE].Rows[0];
            Assert.Equal("Kodungallur", back[PinMast.POST_FLD]);
            // PhId is filled from Settings.companyInfo.ActivePHID ("#LOC1"), and EDT is stamped by
            // post.
            Assert.Equal("#LOC1", back["PhId"]);
            Assert.NotEqual(DBNull.Value, back["EDT"]);
            // The lower-case 'kodungallur' still matches the stored "Kodungallur".
            Assert.Contains(id, Scalar("SELECT PinMastID FROM PinMastView WHERE Post = 'kodungallur'").ToString());
        }

        [Fact]
        public void SavesInEntryModeAwayFromTheLiveRecords()
        {
            PinMastDS ds = NewPin("Irinjalakuda");
            string id = ds.Tables[PinMast.TABLE].Rows[0][PinMast.PINMASTID_FLD].ToString();
            Assert.True(pinMastDB.postEntryMode(ds, EntryEnum.New, 3));
            // Entry mode stores the given R (3), and getPinMastList does not return the row.
            Assert.Equal(3, Scalar("SELECT R FROM PinMast WHERE PinMastId = '" + id + "'"));
            Assert.Empty(pinMastDB.getPinMastList("Post = 'Irinjalakuda'").Tables[0].Rows);

            PinMastDS proposal = NewPin("Chalakudy");
            string proposed = proposal.Tables[PinMast.TABLE].Rows[0][PinMast.PINMASTID_FLD].ToString();
            DataBase db = new DataBase();
            db.prepareDsForUpdation(proposal, PinMast.TABLE, EntryEnum.Create);
            db.postanyway(proposal, EntryEnum.Create);
            // A Create prepared this way and forced through postanyway is stored with R = 10.
            Assert.Equal(10, Scalar("SELECT R FROM PinMast WHERE PinMastId = '" + proposed + "'"));
        }

        [Fact]
        public void SavePathRefusesWhatItChecks()
        {
            PinMastDS noTNo = NewPin("Mala");
            noTNo.Tables[PinMast.TABLE].Rows[0]["TNo"] = DBNull.Value;
            DALException error = Assert.Throws<DALException>(() => pinMastDB.post(noTNo, EntryEnum.New));
            // The save path wraps each refusal in a DALException, so the reason is on
            // InnerException.
            Assert.Contains("Transaction No.(TNO) is not filled", error.InnerException.Message);

            PinMastDS first = NewPin("Mala");
            pinMastDB.post(first, EntryEnum.New);
            error = Assert.Throws<DALException>(() => pinMastDB.post(NewPin("Mala"), EntryEnum.New));
            Assert.Equal("DUPLICATE POST", error.InnerException.Message);

            string id = first.Tables[PinMast.TABLE].Rows[0][PinMast.PINMASTID_FLD].ToString();
            PinMastDS changedTNo = Fill(id);
            changedTNo.Tables[PinMast.TABLE].Rows[0]["TNo"] = TranDB.getTranNo();
            error = Assert.Throws<DALException>(() => pinMastDB.post(changedTNo, EntryEnum.Modify));
            Assert.Contains("Do not Change TNO", error.InnerException.Message);

            PinMastDS mine = Fill(id), theirs = Fill(id);
            theirs.Tables[PinMast.TABLE].Rows[0]["PinCode"] = "680732";
            pinMastDB.post(theirs, EntryEnum.Modify);
            mine.Tables[PinMast.TABLE].Rows[0]["PinCode"] = "680733";
            error = Assert.Throws<DALException>(() => pinMastDB.post(mine, EntryEnum.Modify));
            // Both copies were read at the same version and "theirs" is saved first. The
            // DBConcurrencyException sits two levels inside the DALException.
            Assert.IsType<DBConcurrencyException>(error.InnerException.InnerException);
        }

        [Fact]
        public void ModifyAndDeleteKeepTheAuditTrail()
        {
            PinMastDS ds = NewPin("Mathilakam");
            string id = ds.Tables[PinMast.TABLE].Rows[0][PinMast.PINMASTID_FLD].ToString();
            pinMastDB.post(ds, EntryEnum.New);

            ds = Fill(id);
            ds.Tables[PinMast.TABLE].Rows[0]["PinCode"] = "680691";
            pinMastDB.post(ds, EntryEnum.Modify);
            Assert.Equal("680691", Scalar("SELECT PinCode FROM PinMastView WHERE PinMastId = '" + id + "'"));
            // The audit trail is read from DACompany_P, the _P database that StandIn loads beside
            // DACompany. A Modify leaves LogFlag 0 and a Delete leaves LogFlag 1.
            Assert.Equal(0, Scalar("SELECT LogFlag FROM DACompany_P.dbo.BackLog WHERE FactId = '" + id + "'"));

            ds = Fill(id);
            ds.Tables[PinMast.TABLE].Rows[0]["R"] = 2;
            pinMastDB.post(ds, EntryEnum.Delete);
            Assert.Equal(1, Scalar("SELECT COUNT(*) FROM DACompany_P.dbo.BackLog WHERE FactId = '" + id + "' AND LogFlag = 1"));
            Assert.Empty(pinMastDB.getPinMastList("Post = 'Mathilakam'").Tables[0].Rows);

            PinMastDS stale = Fill(id);
            stale.Tables[PinMast.TABLE].Rows[0]["PinCode"] = "680692";
            DALException error = Assert.Throws<DALException>(() => pinMastDB.post(stale, EntryEnum.Modify));
            // A copy read before the Delete cannot be saved as a Modify afterwards.
            Assert.Contains("deleted by other user", error.InnerException.Message);
        }
    }
}
