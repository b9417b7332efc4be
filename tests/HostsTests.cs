using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>The jobs that reach hosts besides SQL Server, each against its stand-in on this machine.</summary>
    [Collection("db")]
    public class HostsTests
    {
        /// <summary>The port in tests/App.config's proxy setting: the cloud connection service's stand-in listens there.</summary>
        private const int ConnAuthPort = 14348;

        public HostsTests(StandIn standIn)
        {
            StandIn.LogIn();
        }

        /// <summary>
        /// Starts a stand-in and waits until it says it is listening. Its output and errors are read to their end, so that it
        /// never waits on a full pipe nor writes into the test host's own error output; one that does not start says why.
        /// </summary>
        internal static Process Start(string fileName, string arguments)
        {
            Process process = Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            Task<string> errors = process.StandardError.ReadToEndAsync();
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("listening"))
            {
            }
            if (line == null)
                throw new InvalidOperationException(fileName + " " + arguments + " did not start: " + errors.Result);
            process.StandardOutput.ReadToEndAsync();
            return process;
        }

        internal static void Stop(Process process)
        {
            process.Kill();
            process.WaitForExit();
        }

        internal static string StubPath(string stub, string framework, string file)
        {
            return Path.Combine(StandIn.Root, "stubs", stub, "bin", "Debug", framework, file);
        }

        /// <summary>The cloud connection service's stand-in for software DA and the customer, giving the _P database.</summary>
        private static Process StartConnAuth(string customer, int port = ConnAuthPort)
        {
            string conn = "Data Source=127.0.0.1," + StandIn.Port + ";Initial Catalog=DACompany_P;User ID=sa;Password=sa;Pooling=false";
            return Start("dotnet", "\"" + StubPath("ConnAuth", "net10.0", "ConnAuth.dll") + "\" " + port +
                " DA " + customer + " \"" + conn + "\" #CLOUDLOC SHARED_SECRET_PLACEHOLDER SALT_PLACEHOLDER");
        }

        /// <summary>DataBase keeps the cloud connection string for the whole process; the tests start each time without one.</summary>
        private static void ForgetCloudConnection()
        {
            typeof(DataBase).GetField("cloudConKey", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>Job 1, cloud branch: the connection string comes from the connection service.</summary>
        [Fact]
        public void CloudClientGetsItsConnectionFromTheService()
        {
            Process connAuth = StartConnAuth("C001");
            try
            {
                string app, customer;
                Assert.True(DataBase.isCloudClient(out app, out customer, "CloudDB"));
                Assert.Equal("C001", customer);
                DataBase db = new DataBase("CloudDB");
                Assert.Equal("DACompany_P", db.getDataBaseName());
                Assert.Equal("#CLOUDLOC", Common.Settings.userInfo.cloudLocID);
            }
            finally
            {
                ForgetCloudConnection();
                Stop(connAuth);
            }
        }

        [Fact]
        public void CloudServiceRefusesAnUnknownCustomer()
        {
            Process connAuth = StartConnAuth("C002");
            try
            {
                Assert.StartsWith("ERR: unknown customer C001", DataBase.getCloudConFromServer("DA", "C001", true));
                Assert.Throws<Exception>(() => new DataBase("CloudDB")); // CloudDB names customer C001
            }
            finally
            {
                ForgetCloudConnection();
                Stop(connAuth);
            }
        }

        [Fact]
        public void CloudServiceThatDoesNotAnswer()
        {
            ForgetCloudConnection();
            Assert.Throws<WebException>(() => new DataBase("CloudDB"));
        }

        private static long TnoCounter(string database)
        {
            return Convert.ToInt64(HeadOfficeTests.Execute(database, "SELECT LastNo FROM Control WHERE ControlID = 'TNO'"));
        }

        /// <summary>Job 1 from an exe: DataBase(provider, connectionString) saves the connection string in the exe's .config and uses it.</summary>
        [Fact]
        public void TranNoFromAnExeThroughItsSavedConnection()
        {
            for (int run = 0; run < 2; run++) // the second run finds the key already in the .config
            {
                Process program = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(StandIn.Root, "tests", "ConnectionKey", "bin", "Debug", "net48", "ConnectionKey.exe") +
                    "\" System.Data.SqlClient \"" + HeadOfficeTests.Connection("DACompany") + "\" \"" + HeadOfficeTests.Connection("DAHeadOffice") + "\"")
                    { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
                Task<string> error = program.StandardError.ReadToEndAsync();
                string[] tno = program.StandardOutput.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                program.WaitForExit();
                Assert.True(program.ExitCode == 0, error.Result);
                Assert.Equal(TnoCounter("DACompany"), long.Parse(tno[0]));
                Assert.Equal(TnoCounter("DAHeadOffice"), long.Parse(tno[1]));
            }
        }

        /// <summary>Job 91: TestDB asks the connection service on localhost:57669 for customer 1's connection string.</summary>
        [Fact]
        public void TestDbGetsCustomer1sConnectionFromTheService()
        {
            Process connAuth = StartConnAuth("1", 57669);
            try
            {
                new TestDB().getDBFromWcf();
            }
            finally
            {
                Stop(connAuth);
            }
            connAuth = StartConnAuth("C002", 57669);
            try
            {
                Assert.Throws<WebException>(() => new TestDB().getDBFromWcf());
            }
            finally
            {
                Stop(connAuth);
            }
        }

        /// <summary>Job 85: SMO lists the databases that the server holds.</summary>
        [Fact]
        public void DataBaseListNamesTheServersDatabases()
        {
            string[] names = new MaintenanceDB().getDataBaseList().Split(',');
            Assert.Contains("DACompany", names);
            Assert.Contains("DACompany_P", names);
            Assert.Contains("master", names);
        }

        /// <summary>The MAC of this machine's interface that holds address, read through .NET, not SendARP.</summary>
        private static string InterfaceMac(IPAddress address)
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.GetIPProperties().UnicastAddresses.Any(u => u.Address.Equals(address)))
                .Select(n => n.GetPhysicalAddress().ToString()).First();
        }

        /// <summary>Jobs 1 and 88: the MAC of this machine through SendARP (stubs/IpHlpApi).</summary>
        [Fact]
        public void MacAddressOfThisMachine()
        {
            string host = Environment.MachineName;
            IPAddress[] v4 = Dns.GetHostEntry(host).AddressList.Where(a => a.AddressFamily == AddressFamily.InterNetwork).ToArray();
            Assert.Equal(InterfaceMac(v4.Last()), DALHelper.GetMAC_AddressByHostName(host));
            Assert.Equal(string.Join(",", v4.Select(InterfaceMac)), DALHelper.GetMAC_AddressListByHostName(host));
        }

        [Fact]
        public void MacAddressOfAHostThatDoesNotAnswer()
        {
            Exception e = Assert.Throws<Exception>(() => DALHelper.GetMAC_AddressByHostName("no-such-host.invalid"));
            Assert.Contains("Ping request failed", e.Message);
        }
    }
}
