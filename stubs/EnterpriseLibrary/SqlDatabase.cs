// Stand-in for Enterprise Library's SqlDatabase (not the real library): a Database over System.Data.SqlClient.
using System.Data.Common;
using System.Data.SqlClient;

namespace Microsoft.Practices.EnterpriseLibrary.Data.Sql
{
    public class SqlDatabase : Database
    {
        public SqlDatabase(string connectionString)
            : base(connectionString, SqlClientFactory.Instance)
        {
        }

        /// <summary>Asks the server for the procedure's parameters; the first one it gives is the return value.</summary>
        protected override void DeriveParameters(DbCommand discoveryCommand)
        {
            SqlCommandBuilder.DeriveParameters((SqlCommand)discoveryCommand);
        }

        protected override int UserParametersStartIndex()
        {
            return 1;
        }

        protected override string BuildParameterName(string name)
        {
            return name[0] == '@' ? name : "@" + name;
        }
    }
}
