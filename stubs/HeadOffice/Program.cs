// Stand-in for the head-office service (the real server can't be had here): a small working replacement
// that does the head office's part with the project's own classes (DataAccess) against the head-office
// database. It answers VPNServiceClient's posts: a BinaryFormatter-serialised object[] { operation,
// className, methodName, parameters }, answered with object[] { result, parameters } or an Exception.
//
//   mono HeadOffice.exe <port> <connectionString of the head-office database>
//
// The database's "_P" twin (same server, name + "_P") takes the data of DataPForHO. The service runs in an
// application domain whose configuration names these databases, as the head office's own would.
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Security;

namespace HeadOfficeStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: HeadOffice <port> <connectionString>");
                return 2;
            }
            SqlConnectionStringBuilder main = new SqlConnectionStringBuilder(args[1]);
            SqlConnectionStringBuilder p = new SqlConnectionStringBuilder(args[1]) { InitialCatalog = main.InitialCatalog + "_P" };
            string config = Path.Combine(Path.GetTempPath(), "headoffice-" + Guid.NewGuid().ToString("N") + ".config");
            File.WriteAllText(config,
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n  <configSections>\n" +
                "    <section name=\"dataConfiguration\" type=\"Microsoft.Practices.EnterpriseLibrary.Data.DatabaseSettings, Microsoft.Practices.EnterpriseLibrary.Data\" />\n" +
                "  </configSections>\n  <dataConfiguration defaultDatabase=\"DefaultDB\" />\n  <connectionStrings>\n" +
                "    <add name=\"DefaultDB\" connectionString=\"" + SecurityElement.Escape(main.ConnectionString) + "\" providerName=\"System.Data.SqlClient\" />\n" +
                "    <add name=\"" + Service.PKey + "\" connectionString=\"" + SecurityElement.Escape(p.ConnectionString) + "\" providerName=\"System.Data.SqlClient\" />\n" +
                "  </connectionStrings>\n</configuration>\n");
            AppDomainSetup setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config };
            AppDomain domain = AppDomain.CreateDomain("HeadOffice", null, setup);
            Service service = (Service)domain.CreateInstanceAndUnwrap(typeof(Service).Assembly.FullName, typeof(Service).FullName);
            service.Run(int.Parse(args[0]), config);
            return 0;
        }
    }
}
