using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Xunit;

namespace DataAccess.Tests
{
    /// <summary>The jobs that reach hosts besides SQL Server, each against its stand-in on this machine.</summary>
    [Collection("db")]
    public class HostsTests
    {
        public HostsTests(StandIn standIn)
        {
            StandIn.LogIn();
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
