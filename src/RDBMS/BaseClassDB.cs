/*
 * Base for the database layer. Every method is virtual and either does nothing or returns null, so
 * a provider subclass such as SqlServerDB must override each method it needs. BaseClassHelper
 * creates the subclass and returns it typed as this class.
 */
using System.Data;

namespace DataAccess.RDBMS
{
	/// <summary>
	/// Base Class for all Database manipulation
	/// </summary>
	public class BaseClassDB
	{
		public BaseClassDB()
		{
		}

		#region IDbCommand methods
		/// <summary>
		/// Returns null unless overridden, so callers get no value rather than an error.
		/// </summary>
		public virtual object cmdExecuteScalar(IDbCommand cmd)
		{
			return null;
		}
		#endregion

		#region IDbDataAdapter methods
		public virtual void builder(IDbDataAdapter dataAdapter, IDbConnection c , IDbTransaction t)
		{
		}

		public virtual void prepareCmd(IDbCommand command, IDbConnection connection, IDbTransaction transaction,CommandType commandType, string commandText,IDataParameter [] commandParameters)
		{
		}
		/// <summary>
		/// The out flag must be assigned, so the default reports that no connection was opened.
		/// </summary>
		public virtual void prepareCmd(IDbCommand command, IDbConnection connection, IDbTransaction transaction,CommandType commandType, string commandText,IDataParameter [] commandParameters,out bool mustCloseConnection)
		{
			mustCloseConnection=false;
		}
		public virtual void adapterFill(IDbDataAdapter adapter, DataTable tbl)
		{
		}

		public virtual void adapterFill(IDbDataAdapter adapter, DataSet ds)
		{
		}

		public virtual void adapterUpdate(IDbDataAdapter adapter, DataSet ds, string tableName)
		{
		}

		public virtual void adapterUpdate(IDbDataAdapter adapter, DataSet ds)
		{
		}

		public virtual void adapterUpdate(IDbDataAdapter adapter, DataTable datatable)
		{
		}

		/// <summary>
		/// The factory defaults return null, so code using only this class gets a null adapter,
		/// command or connection.
		/// </summary>
		public virtual IDbDataAdapter adapter()
		{
			return null;
		}

		public virtual IDbDataAdapter adapter(string sqlString, IDbConnection c)
		{
			return null;
		}
		#endregion

		#region IDbConnections and IDbCommands methods
		public virtual IDbCommand commmand()
		{
			return null;
		}

		public virtual void FillDataSet(DataSet dataSet, string[] tableNames, IDbCommand command)	
		{
		}
		#endregion
		
		#region IDbConnections methods
		public virtual IDbConnection Connection(string connectionString)
		{
			return null;
		}
		#endregion
	}
}
