namespace Common
{
    /// <summary>Which connection string of the configuration the DataBase class opens.</summary>
    public class DBConnectionInfo
    {
        /// <summary>
        /// Until setDBConnectionInfoInstance is called, the instance names only the key
        /// "DefaultDB"; ConnectionString, Server and Database stay null.
        /// </summary>
        private static DBConnectionInfo instance = new DBConnectionInfo("DefaultDB");

        public static DBConnectionInfo Instance
        {
            get { return instance; }
        }

        public string KeyName { get; private set; }
        public string ConnectionString { get; private set; }
        public string Server { get; private set; }
        public string Database { get; private set; }

        private DBConnectionInfo(string keyName)
        {
            KeyName = keyName;
        }

        /// <summary>
        /// Replaces the shared instance with a new object rather than changing it, so code that
        /// kept the old Instance still sees the old values.
        /// </summary>
        public static void setDBConnectionInfoInstance(string keyName, string connectionString, string server, string database)
        {
            instance = new DBConnectionInfo(keyName) { ConnectionString = connectionString, Server = server, Database = database };
        }
    }
}
