using System;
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
    }
}
