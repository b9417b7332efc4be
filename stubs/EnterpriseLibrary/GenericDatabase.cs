// Stand-in for Enterprise Library's GenericDatabase (not the real library): a Database over any ADO.NET provider.
using System.Data.Common;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public class GenericDatabase : Database
    {
        public GenericDatabase(string connectionString, DbProviderFactory dbProviderFactory)
            : base(connectionString, dbProviderFactory)
        {
        }

        /// <summary>A provider of unknown kind can't be asked for a procedure's parameters.</summary>
        protected override void DeriveParameters(DbCommand discoveryCommand)
        {
            throw new System.NotSupportedException("Parameter discovery is not supported for connections using GenericDatabase.");
        }
    }
}
