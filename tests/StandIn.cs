using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in (stubs/SqlServer) on the port that App.config names, with db/ loaded
    /// into DACompany and DACompany_P (the branch) and DAHeadOffice and DAHeadOffice_P (the head office), and sets Settings as the front end does after log-in.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        public const int Port = 14333;
        private readonly Process server;
        private readonly string dataDir;

        /// <summary>The folder of DataAccess.slnx.</summary>
        public static readonly string Root = FindRoot();

        private static string FindRoot()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "DataAccess.slnx")))
                root = Path.GetDirectoryName(root);
            return root;
        }

        public StandIn()
        {
            // Mono: System.Web's HttpUtility (DataBase's cloud request) looks up its encoder in the web configuration,
            // which then replaces this process's configuration and its connection strings; naming the default encoder
            // first keeps that from happening.
            System.Web.Util.HttpEncoder.Current = new System.Web.Util.HttpEncoder();
            string root = Root;
            dataDir = Path.Combine(Path.GetTempPath(), "dataaccess-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dataDir);
            // DACompany is the branch's (or the only) database; DAHeadOffice is the head office's (stubs/HeadOffice).
            string scripts = string.Join(" ", new[] { "DACompany", "DAHeadOffice" }.SelectMany(db =>
                Directory.GetFiles(Path.Combine(root, "db", "main"), "*.sql").OrderBy(f => f).Select(f => db + "=\"" + f + "\"")
                .Concat(Directory.GetFiles(Path.Combine(root, "db", "p"), "*.sql").OrderBy(f => f).Select(f => db + "_P=\"" + f + "\""))));
            server = HostsTests.Start("dotnet",
                "\"" + HostsTests.StubPath("SqlServer", "net10.0", "SqlServer.dll") + "\" " + Port + " \"" + dataDir + "\" " + scripts);
            LogIn();
        }

        /// <summary>What the front end sets after log-in.</summary>
        public static void LogIn()
        {
            Common.Settings.companyInfo.ActivePHID = "#LOC1";
            Common.Settings.companyInfo.IsVPNUpdate = false;
            Common.Settings.locationInfo.locationID = "#LOC1";
            Common.Settings.locationInfo.SecID = "#SEC1";
            Common.Settings.locationInfo.isCore = 1;
            Common.Settings.locationInfo.locAcActID = "#HOAC";
            Common.Settings.locationInfo.yearStartDt = "2026-04-01";
            Common.Settings.locationInfo.yearEndDt = "2027-03-31";
            Common.Settings.softwareInfo.IsPDataInSameDB = 0;
            Common.Settings.userInfo.userId = "#ADMIN";
        }

        /// <summary>The first value of a query's first row.</summary>
        public static object Scalar(string sql)
        {
            DataAccess.DataBase db = new DataAccess.DataBase();
            using (System.Data.IDbConnection cn = db.GetConnection())
                return db.ExecuteScalar(cn, System.Data.CommandType.Text, sql);
        }

        public void Dispose()
        {
            try
            {
                server.Kill();
                server.WaitForExit();
            }
            catch (InvalidOperationException)
            {
            }
            Directory.Delete(dataDir, true);
        }
    }

    [CollectionDefinition("db")]
    public class DbCollection : ICollectionFixture<StandIn>
    {
    }
}
