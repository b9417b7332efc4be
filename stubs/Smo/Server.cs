// Stand-in for SQL Server Management Objects (SMO), not the real library: the package that the registry
// serves cannot run under Mono (its SqlClient calls Windows-only native code). Only what the data-access
// layer calls: Server(name), Server.Databases and Database.Name, listing the databases that the server
// really holds through System.Data.SqlClient.
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;

namespace Microsoft.SqlServer.Management.Smo
{
    /// <summary>An instance of SQL Server, reached by its name (host, host\instance or host,port).</summary>
    public class Server
    {
        private readonly string name;

        public Server(string name)
        {
            this.name = name;
        }

        /// <summary>The databases the server holds, system ones included, read when asked for.</summary>
        public DatabaseCollection Databases
        {
            get
            {
                List<Database> list = new List<Database>();
                using (SqlConnection conn = new SqlConnection(ConnectionString()))
                using (SqlCommand cmd = new SqlCommand("SELECT name FROM sys.databases ORDER BY name", conn))
                {
                    conn.Open();
                    using (SqlDataReader reader = cmd.ExecuteReader())
                        while (reader.Read())
                            list.Add(new Database(reader.GetString(0)));
                }
                return new DatabaseCollection(list);
            }
        }

        /// <summary>
        /// SMO signs in with the process's own Windows identity. Mono has none for SQL Server, so the login
        /// of a configured connection string for the same server stands for it; otherwise integrated security.
        /// </summary>
        private string ConnectionString()
        {
            foreach (ConnectionStringSettings settings in ConfigurationManager.ConnectionStrings)
            {
                SqlConnectionStringBuilder configured;
                try
                {
                    configured = new SqlConnectionStringBuilder(settings.ConnectionString);
                }
                catch (System.ArgumentException)
                {
                    continue;
                }
                if (string.Equals(configured.DataSource, name, System.StringComparison.OrdinalIgnoreCase) && !configured.IntegratedSecurity)
                    return new SqlConnectionStringBuilder { DataSource = name, InitialCatalog = "master", UserID = configured.UserID, Password = configured.Password, Pooling = false }.ConnectionString;
            }
            return new SqlConnectionStringBuilder { DataSource = name, InitialCatalog = "master", IntegratedSecurity = true, Pooling = false }.ConnectionString;
        }
    }

    /// <summary>A database on a server.</summary>
    public class Database
    {
        internal Database(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>The databases of a server, in name order.</summary>
    public sealed class DatabaseCollection : IEnumerable
    {
        private readonly List<Database> databases;

        internal DatabaseCollection(List<Database> databases)
        {
            this.databases = databases;
        }

        public IEnumerator GetEnumerator()
        {
            return databases.GetEnumerator();
        }
    }
}
