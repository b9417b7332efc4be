using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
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
        public const string Url = "http://127.0.0.1:14349/";
        public const string DeadUrl = "http://127.0.0.1:14347/";
        private readonly Process process;

        public HeadOfficeHost()
        {
            process = HostsTests.Start("mono", "\"" + HostsTests.StubPath("HeadOffice", "net48", "HeadOffice.exe") + "\" " + HoPort +
                " \"" + HeadOfficeTests.Connection("DAHeadOffice") + "\"");
            SetUrl(Url);
        }

        public static void SetUrl(string url)
        {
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

        public HeadOfficeTests(StandIn standIn, HeadOfficeHost host)
        {
            StandIn.LogIn();
        }

        internal static string Connection(string database)
        {
            return "Data Source=127.0.0.1," + StandIn.Port + ";Initial Catalog=" + database + ";User ID=sa;Password=sa;Pooling=false";
        }

        internal static object Execute(string database, string sql)
        {
            using (SqlConnection conn = new SqlConnection(Connection(database)))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                conn.Open();
                return cmd.ExecuteScalar();
            }
        }

        private static PinMastDS NewPin(string id)
        {
            PinMastDS ds = new PinMastDS();
            DataRow row = ds.Tables[PinMast.TABLE].NewRow();
            row[PinMast.PINMASTID_FLD] = id;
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
            string id = "PHO" + DateTime.Now.Ticks;
            Settings.companyInfo.IsVPNUpdate = true;
            new PinMastDB().post(NewPin(id), EntryEnum.New);
            return id;
        }

        private static object QueueState(string pinMastId)
        {
            return Execute("DACompany", "SELECT IsSync FROM DataForHO WHERE FactTable = 'PinMast' AND FactTableId = '" + pinMastId + "'");
        }

        private void SendAll()
        {
            while (vpn.getDataForHOandUpdate())
            {
            }
        }

        /// <summary>Job 81: a post queued in the branch is applied to the head office's database.</summary>
        [Fact]
        public void QueuedBranchDataReachesTheHeadOffice()
        {
            string id = PostInBranch();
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
            string backLogId = (string)Execute("DACompany_P", "SELECT FactTableId FROM DataPForHO WHERE IsSync = 0 AND TNo = (SELECT TNo FROM DACompany.dbo.PinMast WHERE PinMastId = '" + id + "')");
            while (vpn.getDataPForHOandUpdate())
            {
            }
            Assert.Equal(1, Execute("DACompany_P", "SELECT IsSync FROM DataPForHO WHERE FactTableId = '" + backLogId + "'"));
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
            Assert.Equal(DateTime.Now.Date, DateTime.Parse(vpn.getHOServerDt()).Date);
            Assert.Equal(string.Empty, vpn.checkBranch(DateTime.Now));
        }

        /// <summary>Job 83: data that the head office holds for a branch reaches it and is marked as sent.</summary>
        [Fact]
        public void HeadOfficeServesDataForBranches()
        {
            string id = "PBR" + DateTime.Now.Ticks, notify = "N" + id;
            DataSet dist = vpn.prepareDsForDataForBR(NewPin(id), PinMast.TABLE, PinMast.PINMASTID_FLD, notify);
            Assert.True(vpn.sendDataForBR(dist));
            object[] query = { notify, "#LOC1" };
            DataTable queued = vpn.getServerDataSet("DataAccess.VPN_HelperDB", "getDistDataForBR", ref query).Tables[0];
            Assert.Equal(1, queued.Rows.Count);
            DataSet data = new DataSet();
            data.ReadXml(new MemoryStream((byte[])queued.Rows[0]["ByteData"]), XmlReadMode.ReadSchema);
            Assert.True(vpn.MergeDistData(data));
            Assert.Equal("Post " + id, Execute("DACompany", "SELECT Post FROM PinMast WHERE PinMastId = '" + id + "'"));
            object[] sent = { queued.Rows[0]["DataForBRDetID"] };
            Assert.True(vpn.fillServerDataWithStatus("DataAccess.VPN_HelperDB", "setSyncStatusById", ref sent));
            query = new object[] { notify, "#LOC1" };
            Assert.Equal(0, vpn.getServerDataSet("DataAccess.VPN_HelperDB", "getDistDataForBR", ref query).Tables[0].Rows.Count);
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
        }

        [Fact]
        public void HeadOfficeNotReachable()
        {
            string id = PostInBranch();
            HeadOfficeHost.SetUrl(HeadOfficeHost.DeadUrl);
            try
            {
                Assert.False(vpn.isVpnAvailable());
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
            Assert.Contains("noSuchMethod", e.Message);
        }
    }
}
