// Stand-in for Enterprise Library's DatabaseFactory (not the real library): builds a Database from the
// application's <connectionStrings>; the default name comes from <dataConfiguration defaultDatabase="..."/>.
using System;
using System.Configuration;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public static class DatabaseFactory
    {
        public static Database CreateDatabase()
        {
            DatabaseSettings settings = ConfigurationManager.GetSection("dataConfiguration") as DatabaseSettings;
            if (settings == null || string.IsNullOrEmpty(settings.DefaultDatabase))
                throw new ConfigurationErrorsException("The configuration names no default database (dataConfiguration defaultDatabase).");
            return CreateDatabase(settings.DefaultDatabase);
        }

        /// <summary>The database of the named connection string: SqlClient gives a SqlDatabase, another provider a GenericDatabase.</summary>
        public static Database CreateDatabase(string name)
        {
            // The configuration file as it is now: the application saves connection strings while it runs
            // (DataBase.AddConnectionKey), and Mono's ConfigurationManager keeps what it read first, even after
            // RefreshSection. A file gone since (stubs/HeadOffice deletes its domain's once read) leaves what was read.
            ConnectionStringSettings settings = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).ConnectionStrings.ConnectionStrings[name]
                ?? ConfigurationManager.ConnectionStrings[name];
            if (settings == null)
                throw new ConfigurationErrorsException("The connection string '" + name + "' is not in the configuration.");
            string provider = string.IsNullOrEmpty(settings.ProviderName) ? "System.Data.SqlClient" : settings.ProviderName;
            if (provider == "System.Data.SqlClient")
                return new SqlDatabase(settings.ConnectionString);
            return new GenericDatabase(settings.ConnectionString, DbProviderFactories.GetFactory(provider));
        }
    }

    /// <summary>The dataConfiguration section of the application's configuration.</summary>
    public class DatabaseSettings : ConfigurationSection
    {
        [ConfigurationProperty("defaultDatabase")]
        public string DefaultDatabase
        {
            get { return (string)this["defaultDatabase"]; }
        }
    }
}
