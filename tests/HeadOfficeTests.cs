using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Common;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>
    /// Starts the head-office stand-in (stubs/HeadOffice) on DAHeadOffice and points the branch (DACompany) at it
    /// through its configuration, ConfigSub #CM644 CURL.
    /// </summary>
    public sealed class HeadOfficeHost : IDisposable
    {
        public const int HoPort = 14349;
        public static readonly string Url = "http://127.0.0.1:" + HoPort + "/";
        /// <summary>
        /// Must differ from HoPort; the branch pointed here finds no head office.
        /// </summary>
        public const string DeadUrl = "http://127.0.0.1:14347/";
        private readonly Process process;

        public HeadOfficeHost()
        {
            // Path and connection string are quoted so each reaches the stub as one argument,
            // since "User ID" holds a space.
            process = HostsTests.Start("mono", "\"" + HostsTests.StubPath("HeadOffice", "net48", "HeadOffice.exe") + "\" " + HoPort +
                " \"" + HeadOfficeTests.Connection("DAHeadOffice") + "\"");
            SetUrl(Url);
        }

        public static void SetUrl(string url)
        {
            // Delete before insert, so the row is there once however often the URL is switched, as
            // HeadOfficeNotReachable does and then undoes.
            HeadOfficeTests.Execute("DACompany", "DELETE FROM ConfigSub WHERE ConfigSubId = '#CS644CURL'; " +
                "INSERT INTO ConfigSub (ConfigSubId, ConfigMastID, ConfigCode, AnyValue, R, T) VALUES ('#CS644CURL', '#CM644', 'CURL', '" + url + "', 0, 0)");
        }

        public void Dispose()
        {
            HostsTests.Stop(process);
        }
    }

    /// <summary>Jobs 81-84: a branch and its head office.</summary>
    [Collection("db")]
    public class HeadOfficeTests : IClassFixture<HeadOfficeHost>
    {
        private readonly VPN_HelperDB vpn = new VPN_HelperDB();

        /// <summary>A branch of the company, posted once: the active head of the branch's own database.</summary>
        private static readonly Lazy<string> branch = new Lazy<string>(() => PartyLocationTests.PostLocation("BRHO", "#BRDIV"));

        /// <summary>What the front end sets in a branch: its location as ActivePHID, and its data sent to the head office.</summary>
        internal static void LogInAsBranch()
        {
            Settings.companyInfo.ActivePHID = branch.Value;
            Settings.companyInfo.IsVPNUpdate = true;
        }

        /// <summary>
        /// Neither parameter is read, but asking for them makes xUnit build both fixtures before
        /// the first test. HeadOfficeHost is made once for the class and disposed after its last
        /// test, which stops the stub.
        /// </summary>
        public HeadOfficeTests(StandIn standIn, HeadOfficeHost host)
        {
            StandIn.LogIn();
        }

        internal static string Connection(string database)
        {
            // With pooling off, disposing a connection closes it at the server, so no session
            // outlives an Execute.
            return "Data Source=127.0.0.1," + StandIn.Port + ";Initial Catalog=" + database + ";User ID=sa;Password=sa;Pooling=false";
        }

        internal static object Execute(string database, string sql)
        {
            using (SqlConnection conn = new SqlConnection(Connection(database)))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                conn.Open();
                // ExecuteScalar gives the first column of the first row, or null when there is no
                // row; the Assert.Null checks rely on that.
                return cmd.ExecuteScalar();
            }
        }

        private static PinMastDS NewPin(string id)
        {
            PinMastDS ds = new PinMastDS();
            DataRow row = ds.Tables[PinMast.TABLE].NewRow();
            row[PinMast.PINMASTID_FLD] = id;
            // The last six characters of the id, e.g. "PHO638812345678901" gives "678901"; an id
            // under six characters would throw.
            row["PinCode"] = id.Substring(id.Length - 6);
            row[PinMast.POST_FLD] = "Post " + id;
            row["TNo"] = TranDB.getTranNo();
            row["LocId"] = Settings.locationInfo.locationID;
            row["PhId"] = Settings.companyInfo.ActivePHID;
            row["EDT"] = DateTime.Now;
            row["uid"] = Settings.userInfo.userId;
            row["R"] = 0;
            row["T"] = 0;
            ds.Tables[PinMast.TABLE].Rows.Add(row);
            return ds;
        }

        /// <summary>Posts a PIN code in branch mode, which queues it in DataForHO.</summary>
        private static string PostInBranch()
        {
            // Ticks keep ids apart across runs, as rows stay in the databases.
            string id = "PHO" + DateTime.Now.Ticks;
            // Must come before NewPin, which copies ActivePHID into the row.
            LogInAsBranch();
            new PinMastDB().post(NewPin(id), EntryEnum.New);
            return id;
        }

        private static object QueueState(string pinMastId)
        {
            return Execute("DACompany", "SELECT IsSync FROM DataForHO WHERE FactTable = 'PinMast' AND FactTableId = '" + pinMastId + "'");
        }

        private void SendAll()
        {
            // Called until it returns false, so the whole queue is sent, not just the first row.
            while (vpn.getDataForHOandUpdate())
            {
            }
        }

        /// <summary>Job 81: a post queued in the branch is applied to the head office's database.</summary>
        [Fact]
        public void QueuedBranchDataReachesTheHeadOffice()
        {
            string id = PostInBranch();
            // IsSync is 0 while queued and 1 once sent to the head office. 2 marks a row sent on
            // to branches (see QueuedDistributionIsSentOnByItsId).
            Assert.Equal(0, QueueState(id));
            SendAll();
            Assert.Equal(1, QueueState(id));
            Assert.Equal("Post " + id, Execute("DAHeadOffice", "SELECT Post FROM PinMast WHERE PinMastId = '" + id + "'"));
            string dataForHoId = (string)Execute("DACompany", "SELECT DataForHoId FROM DataForHO WHERE FactTableId = '" + id + "'");
            Assert.Equal("Post " + id, vpn.getUpdateDSDataForHoByID(dataForHoId).Tables[PinMast.TABLE].Rows[0][PinMast.POST_FLD]);
        }

        /// <summary>Job 81, _P side: the branch's audit rows (DataPForHO) reach the head office's _P database.</summary>
        [Fact]
        public void QueuedBranchBackLogReachesTheHeadOffice()
        {
            string id = PostInBranch();
            // The audit row is found through the TNo of the posted PinMast row in the main
            // database.
            string backLogId = (string)Execute("DACompany_P", "SELECT FactTableId FROM DataPForHO WHERE IsSync = 0 AND TNo = (SELECT TNo FROM DACompany.dbo.PinMast WHERE PinMastId = '" + id + "')");
            new DataBase().sendDataPForHO(); // every queued row, one after another
            Assert.Equal(1, Execute("DACompany_P", "SELECT IsSync FROM DataPForHO WHERE FactTableId = '" + backLogId + "'"));
            // None left pending shows every queued row was sent, not just this one.
            Assert.Equal(0, Execute("DACompany_P", "SELECT COUNT(*) FROM DataPForHO WHERE IsSync = 0"));
            Assert.Equal(1, Execute("DAHeadOffice_P", "SELECT COUNT(*) FROM BackLog WHERE BackLogId = '" + backLogId + "'"));
        }

        /// <summary>Job 82: DataAccess methods run on the head office.</summary>
        [Fact]
        public void HeadOfficeRunsRemoteCalls()
        {
            Assert.True(vpn.isVpnAvailable());
            object[] none = new object[0];
            Assert.Equal("DAHeadOffice", vpn.getServerStringValue("DataAccess.DataBase", "getDataBaseName", ref none));
            object[] condition = { "LocSecId = '#LOC1'" };
            Assert.Equal("Head Office", vpn.getServerDataSet("DataAccess.LocDB", "getLocSecListByCondi", ref condition).Tables[0].Rows[0]["Name"]);
            // Only the date is compared, as the two clocks differ by seconds.
            Assert.Equal(DateTime.Now.Date, DateTime.Parse(vpn.getHOServerDt()).Date);
            Assert.Equal(string.Empty, vpn.checkBranch(DateTime.Now));

            // a master posted on the head office and read back from it
            string id = "PRC" + DateTime.Now.Ticks;
            Assert.Equal("True", vpn.saveToBusiness("DataAccess.PinMastDB", "post", new object[] { NewPin(id), EntryEnum.New }));
            object[] fill = { new PinMastDS(), id };
            vpn.fillServerData("DataAccess.PinMastDB", "fillByID", ref fill);
            Assert.Equal("Post " + id, ((DataSet)fill[0]).Tables[PinMast.TABLE].Rows[0][PinMast.POST_FLD]);
            // Posted on the head office only, so the branch has no such row.
            Assert.Null(Execute("DACompany", "SELECT Post FROM PinMast WHERE PinMastId = '" + id + "'"));
        }

        /// <summary>Job 83: data that the head office holds for a branch reaches it and is marked as sent.</summary>
        [Fact]
        public void HeadOfficeServesDataForBranches()
        {
            string id = "PBR" + DateTime.Now.Ticks, notify = "N" + id, to = branch.Value;
            DataSet dist = vpn.prepareDsForDataForBR(NewPin(id), PinMast.TABLE, PinMast.PINMASTID_FLD, notify);
            Assert.True(vpn.sendDataForBR(dist));
            object[] query = { notify, to };
            DataTable queued = vpn.getServerDataSet("DataAccess.VPN_HelperDB", "getDistDataForBR", ref query).Tables[0];
            Assert.Equal(1, queued.Rows.Count);
            DataSet data = new DataSet();
            // ByteData holds the DataSet as XML with its schema; ReadSchema rebuilds the tables
            // from it.
            data.ReadXml(new MemoryStream((byte[])queued.Rows[0]["ByteData"]), XmlReadMode.ReadSchema);
            Assert.True(vpn.MergeDistData(data));
            Assert.Equal("Post " + id, Execute("DACompany", "SELECT Post FROM PinMast WHERE PinMastId = '" + id + "'"));
            DataSet again = new DataSet(); // the same row received again, changed
            again.ReadXml(new MemoryStream((byte[])queued.Rows[0]["ByteData"]), XmlReadMode.ReadSchema);
            again.Tables[PinMast.TABLE].Rows[0][PinMast.POST_FLD] = "Moved " + id;
            // Merging a row that already exists updates it rather than failing.
            Assert.True(new DataBase().MergeMasterData(again));
            Assert.Equal("Moved " + id, Execute("DACompany", "SELECT Post FROM PinMast WHERE PinMastId = '" + id + "'"));
            object[] sent = { queued.Rows[0]["DataForBRDetID"] };
            Assert.True(vpn.fillServerDataWithStatus("DataAccess.VPN_HelperDB", "setSyncStatusById", ref sent));
            // Rebuilt because the array goes by ref and the call may change it.
            query = new object[] { notify, to };
            Assert.Equal(0, vpn.getServerDataSet("DataAccess.VPN_HelperDB", "getDistDataForBR", ref query).Tables[0].Rows.Count);
            Assert.Contains("[Updatefailure]", Assert.Throws<DALException>(() => vpn.updateDataForBR(new DataForBrDS())).Message); // not prepared
        }

        /// <summary>Job 83: a distribution that the branch queued for the head office goes on by its id and is marked as sent (2).</summary>
        [Fact]
        public void QueuedDistributionIsSentOnByItsId()
        {
            string id = "PBQ" + DateTime.Now.Ticks, notify = "N" + id;
            LogInAsBranch();
            DataSet dist = vpn.prepareDsForDataForBR(NewPin(id), PinMast.TABLE, PinMast.PINMASTID_FLD, notify);
            string distId = dist.Tables["DataForBR"].Rows[0]["DataForBrId"].ToString();
            DataBase db = new DataBase();
            using (IDbConnection cn = db.GetConnection())
            {
                IDbTransaction tran = cn.BeginTransaction();
                // Queued inside a transaction; it must be committed before the connection is
                // disposed.
                db.UpdateDataForHO(dist, EntryEnum.Create, tran, "DataForBR", "DataForBrId");
                tran.Commit();
            }
            Assert.True(vpn.getDistDSByFactIdAndSendForBr("DataForBR", distId));
            Assert.Equal(2, Execute("DACompany", "SELECT IsSync FROM DataForHO WHERE FactTableId = '" + distId + "'"));
            object[] query = { notify, "#LOC1" };
            Assert.Equal(1, vpn.getServerDataSet("DataAccess.VPN_HelperDB", "getDistDataForBR", ref query).Tables[0].Rows.Count);
            // Already sent (IsSync 2), so it is not sent twice.
            Assert.False(vpn.getDistDSByFactIdAndSendForBr("DataForBR", distId));
        }

        /// <summary>Job 84: the branch's queue lists what is pending and what was sent.</summary>
        [Fact]
        public void SyncStatusListsPendingAndSentRows()
        {
            string id = PostInBranch();
            Assert.Equal(1, vpn.getDataForHo("IsSync = 0 AND FactTableId = '" + id + "'").Tables[0].Rows.Count);
            Assert.NotEqual(string.Empty, new DataForHoDB().getLastPendingDataForHO());
            SendAll();
            Assert.Equal(0, vpn.getDataForHo("IsSync = 0 AND FactTableId = '" + id + "'").Tables[0].Rows.Count);
            Assert.Equal(1, vpn.getDataForHo("IsSync = 1 AND FactTableId = '" + id + "'").Tables[0].Rows.Count);
            // the last push is this branch's sync date
            Assert.Equal(Execute("DACompany", "SELECT EDT FROM DataForHO WHERE FactTableId = '" + id + "'"), DateTime.Parse(new DALHelper().getLastSyncDate("SyncMastId = '#FORBRANCH'")));

            // rows sent more than 15 days ago are cleared; newer ones, and those sent to branches (2), stay
            foreach (string row in new[] { "'O1" + id + "', 1, -20", "'O2" + id + "', 1, -3", "'O3" + id + "', 2, -20" })
                Execute("DACompany", "INSERT INTO DataForHO (DataForHoId, IsSync, CDT, R, T) SELECT " + row.Substring(0, row.LastIndexOf(',')) + ", DATEADD(day, " + row.Substring(row.LastIndexOf(',') + 1) + ", GETDATE()), 0, 0");
            // Each test row reads as id, IsSync, age in days; the text after the last comma
            // becomes the DATEADD offset. O1 (sent, 20 days) goes, O2 (3 days) and O3 (IsSync 2)
            // stay, hence a count of 2.
            new DataForHoDB().deleteSyncDataForHO();
            Assert.Equal(2, Execute("DACompany", "SELECT COUNT(*) FROM DataForHO WHERE DataForHoId IN ('O1" + id + "', 'O2" + id + "', 'O3" + id + "')"));
            Assert.Null(Execute("DACompany", "SELECT IsSync FROM DataForHO WHERE DataForHoId = 'O1" + id + "'"));
        }

        /// <summary>Jobs 83-84, the head office's side: what it holds for branches is listed per location and cleared a week after all have it.</summary>
        [Fact]
        public void DataForBranchesIsListedPerLocationAndClearedOnceSent()
        {
            string id = "PBL" + DateTime.Now.Ticks, notify = "N" + id, to = branch.Value;
            DataSet dist = vpn.prepareDsForDataForBR(NewPin(id), PinMast.TABLE, PinMast.PINMASTID_FLD, notify);
            Assert.True(vpn.updateDataForBR(dist)); // kept as the head office keeps it
            string brId = dist.Tables["DataForBR"].Rows[0]["DataForBrId"].ToString();
            Assert.True(vpn.isDataSyncToHo(notify, id));
            Assert.Single(vpn.getDistDataForBRByCondi("DataForBR.NotifyId = '" + notify + "'", to).Tables[0].Rows);
            DataTable list = vpn.getDataForBRList(notify, id).Tables[0];
            Assert.Equal("No", list.Select("DistLocId = '" + to + "'")[0]["IsSync"]);
            foreach (DataRow row in list.Rows)
                vpn.setSyncStatusById(row["DataForBRDetID"].ToString());
            Assert.Equal("Yes", vpn.getDataForBRList(notify, id).Tables[0].Select("DistLocId = '" + to + "'")[0]["IsSync"]);
            Assert.Empty(vpn.getDistDataForBRByCondi("DataForBR.NotifyId = '" + notify + "'", to).Tables[0].Rows);

            new DataForHoDB().deleteSyncDataForBR();
            // Nothing is cleared until the detail rows and the header are more than a week old.
            Assert.True(vpn.isDataSyncToHo(notify, id)); // not yet a week old
            // Both dates are set 8 days back, past the week.
            Execute("DACompany", "UPDATE DataForBRDet SET EDt = DATEADD(day, -8, GETDATE()) WHERE DataForBrId = '" + brId + "'; "
                + "UPDATE DataForBR SET CDT = DATEADD(day, -8, GETDATE()) WHERE DataForBrId = '" + brId + "'");
            new DataForHoDB().deleteSyncDataForBR();
            Assert.False(vpn.isDataSyncToHo(notify, id));
            Assert.Equal(0, Execute("DACompany", "SELECT COUNT(*) FROM DataForBRDet WHERE DataForBrId = '" + brId + "'"));
        }

        /// <summary>Job 84: the status of each location's synchronisation, of the head-office link and of the data received.</summary>
        [Fact]
        public void SyncStatusLookUps()
        {
            string id = "S" + DateTime.Now.Ticks;
            foreach (string db in new[] { "DACompany", "DACompany_P" })
            {
                // The _P database keeps the same data in PhSyncMast; the id column is the table
                // name plus "Id".
                string table = db == "DACompany" ? "SyncMast" : "PhSyncMast";
                Execute(db, "INSERT INTO " + table + " (" + table + "Id, LocId, fDt, TDt, IsViaVPN, R, T) VALUES ('A" + id + "', '#LOC1', '2026-04-01', '2026-04-30 09:05', 0, 0, 0), "
                    + "('B" + id + "', '#LOC1', '2026-05-01', '2026-05-31 18:30', 1, 0, 0)");
            }
            // the latest period of each location
            DataTable main = new IntegStatusDB().getIntegrationStatusByCondi("SyncMast.SyncMastId LIKE '%" + id + "'").Tables[0];
            // Of the periods A (April) and B (May) only the latest, B, is listed. ToDate comes
            // back as text with two spaces before a one-digit hour.
            Assert.Equal(new object[] { "#LOC1", "Head Office", "May 31 2026  6:30PM", 1 }, new[] { "LocId", "Name", "ToDate", "ViaVPN" }.Select(c => main.Rows.Cast<DataRow>().Single()[c]).ToArray());
            DataTable p = new IntegStatusDB().getIntegrationStatus_P_ByCondi("PhSyncMast.PhSyncMastId LIKE '%" + id + "'").Tables[0];
            Assert.Equal(new object[] { "Head Office", "May 31 2026  6:30PM" }, new[] { "Name", "ToDate" }.Select(c => p.Rows.Cast<DataRow>().Single()[c]).ToArray());

            string loc = "L" + id;
            Execute("DACompany", "INSERT INTO VpnSync (VpnSyncId, PhId, BranchPhID, LastBrCDt, IsDataP, R, T) VALUES ('V" + id + "', '" + loc + "', '02', '2026-05-31', 0, 0, 0)");
            // A BranchPhID of '02' is reported as "Photo DB".
            Assert.Equal("Photo DB", new IntegStatusDB().getVpnSyncStatusByLocId(loc).Tables[0].Rows[0]["DatabaseType"]);

            Execute("DACompany", "INSERT INTO DataFromHO (DataFromHoId, DataSetType, R, T) VALUES ('F" + id + "', 'Rates', 0, 0)");
            vpn.updateLastDateById("F" + id, "2026-06-01 10:00");
            Assert.Equal(new DateTime(2026, 6, 1, 10, 0, 0), DateTime.Parse(vpn.getLastDateById("F" + id)));
            // DataSetType is listed as Particulars.
            Assert.Equal("Rates", vpn.getDataFromHo("DataFromHoId = 'F" + id + "'").Tables[0].Rows[0]["Particulars"]);

            // The apostrophe checks that a quote survives the save and read back.
            Assert.True(DALHelper.updateDataSendFilePath("/data/send/" + id + "'s"));
            Assert.Equal("/data/send/" + id + "'s", DALHelper.getDataSendFilePath());
        }

        [Fact]
        public void HeadOfficeNotReachable()
        {
            string id = PostInBranch();
            // The host is shared by every test in the class, so the finally puts the live URL back
            // even when an assertion fails.
            HeadOfficeHost.SetUrl(HeadOfficeHost.DeadUrl);
            try
            {
                Assert.False(vpn.isVpnAvailable());
                // A failed send throws and leaves the row at IsSync 0, so the later SendAll still
                // delivers it.
                Assert.ThrowsAny<System.Net.WebException>(() => vpn.getDataForHOandUpdate());
                Assert.Equal(0, QueueState(id)); // still queued
            }
            finally
            {
                HeadOfficeHost.SetUrl(HeadOfficeHost.Url);
            }
            SendAll();
            Assert.Equal(1, QueueState(id));
        }

        [Fact]
        public void HeadOfficeRefusesAnUnknownMethod()
        {
            object[] none = new object[0];
            Exception e = Assert.ThrowsAny<Exception>(() => vpn.getServerDataSet("DataAccess.LocDB", "noSuchMethod", ref none));
            // The refusal names the method that was asked for.
            Assert.Contains("noSuchMethod", e.Message);
        }
    }
}
