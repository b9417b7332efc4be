/*
 * SQL Server provider for the database layer. It overrides BaseClassDB by casting the generic
 * ADO.NET interfaces to SqlCommand, SqlDataAdapter, SqlConnection, SqlTransaction and
 * SqlParameter, so objects handed to those members must be of the SQL Server types. prepareCmd
 * wires a command to its connection, transaction, text, type and parameters, opening the
 * connection if needed. builder gives an adapter generated insert, update and delete commands
 * bound to a connection and transaction, which adapterUpdate then runs.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace DataAccess.RDBMS
{
	/// <summary>
	/// SQL Server implementation of the database layer.
	/// </summary>
	public class SqlServerDB:BaseClassDB
	{
		public SqlServerDB()	{	}

		#region IDbCommand methods

		public override object cmdExecuteScalar(IDbCommand cmd)
		{
			return ((SqlCommand)cmd).ExecuteScalar();
		}
	
		#endregion

		#region IDbDataAdapter methods

		/// <summary>
		/// Drops the mustCloseConnection flag, so the caller is not told whether this call opened
		/// the connection.
		/// </summary>
		public override void prepareCmd(IDbCommand command, IDbConnection connection, IDbTransaction transaction, CommandType commandType, string commandText,IDataParameter [] commandParameters)
		{
			bool mustCloseConnection=false;
			prepareCmd(command,connection,transaction,commandType,commandText,commandParameters,out mustCloseConnection);	
		}

		/// <summary>
		/// Parameters are cast to SqlParameter before the null checks run, so a non-SQL Server
		/// parameter fails with InvalidCastException even when command is null.
		/// </summary>
		public override void prepareCmd(IDbCommand command,	IDbConnection connection, IDbTransaction transaction,CommandType commandType, string commandText, IDataParameter[] cmdParameter, out bool mustCloseConnection ) 
		{
			   SqlParameter [] commandParameters;
					
				if(cmdParameter==null)
				{
					commandParameters =null;
				}
				else
				{
					commandParameters = new SqlParameter [cmdParameter.Length];
					for(int i = 0;i<cmdParameter.Length;i++)
					{
						commandParameters[i] = (SqlParameter) cmdParameter[i];
					}
				}
			
			
				if ( command == null ) throw new ArgumentNullException ( "command" );
				if ( commandText == null || commandText.Length == 0 ) throw new ArgumentNullException ( "commandText" );

				// A connection that is not open is opened here, and mustCloseConnection reports
				// true, leaving the close to the caller.
				if ( connection.State != System.Data.ConnectionState.Open ) 
				{
					mustCloseConnection = true;
					connection.Open ( );
				}
				else 
				{
					mustCloseConnection = false;
				}

				command.Connection = connection;
				command.CommandText = commandText;

				if ( transaction != null )
				{
					// A committed or rolled-back transaction has no connection, so it is rejected
					// instead of attached.
					if ( transaction.Connection == null ) throw new ArgumentException ( "The transaction was rollbacked or commited, please provide an open transaction.", "transaction" );
					command.Transaction = transaction;
				}
		

				command.CommandType = commandType;

				if ( commandParameters != null ) 
				{
					AttachParameters ( command, commandParameters );
				}

			
		}

		public override void adapterUpdate(IDbDataAdapter adapter, DataSet ds)
		{
			((SqlDataAdapter)adapter).Update(ds);
		}

		public override void adapterUpdate(IDbDataAdapter adapter, DataTable datatable)
		{
			((SqlDataAdapter)adapter).Update(datatable);
		}

		public override void adapterUpdate(IDbDataAdapter adapter, DataSet ds, string tableName)
		{
			((SqlDataAdapter)adapter).Update(ds, tableName);
		}
		

		/// <summary>
		/// SqlCommandBuilder generates the three commands from the adapter's SelectCommand, which
		/// must already be set. They are then bound to c and t, so adapterUpdate writes inside that
		/// transaction.
		/// </summary>
		public override void builder(IDbDataAdapter dataAdapter, IDbConnection	c, IDbTransaction t)
		{
			SqlCommandBuilder cb = new SqlCommandBuilder((SqlDataAdapter) dataAdapter);
			dataAdapter.InsertCommand = cb.GetInsertCommand();
			dataAdapter.UpdateCommand = cb.GetUpdateCommand();
			dataAdapter.DeleteCommand = cb.GetDeleteCommand();

			dataAdapter.InsertCommand.Connection = (SqlConnection)c;
			dataAdapter.UpdateCommand.Connection = (SqlConnection)c;
			dataAdapter.DeleteCommand.Connection = (SqlConnection)c;


			dataAdapter.InsertCommand.Transaction = (SqlTransaction)t;
			dataAdapter.UpdateCommand.Transaction = (SqlTransaction)t;
			dataAdapter.DeleteCommand.Transaction = (SqlTransaction)t;

		}

		public override void adapterFill(IDbDataAdapter adapter, DataSet ds)
		{
			((SqlDataAdapter)adapter).Fill(ds);
		}

		public override void adapterFill(IDbDataAdapter adapter, DataTable tbl)
		{
			((SqlDataAdapter)adapter).Fill(tbl);
		}

		public override IDbDataAdapter adapter(string sqlString, IDbConnection c)
		{
			return new SqlDataAdapter(sqlString,(SqlConnection)c);
		}


		public override IDbDataAdapter adapter()
		{
			return new SqlDataAdapter();
		}

		#endregion

		#region IDbCommand and IDbConnection methods

		public override IDbCommand commmand()
		{
			return new SqlCommand();
		}

		#endregion

		#region IDbConnection methods

		public override IDbConnection Connection(string connectionString)
		{
			return new SqlConnection(connectionString);
		}
		#endregion

		#region IDataAdapter and IDbCommand methods

		/// <summary>
		/// Maps the adapter's default result names to tableNames: the first result, "Table", goes
		/// to tableNames[0], and the second, "Table1", goes to tableNames[1]. A null or empty name
		/// throws before any fill.
		/// </summary>
		public override void FillDataSet(DataSet dataSet, string[] tableNames, IDbCommand command)
		{
			SqlDataAdapter dataAdapter = new SqlDataAdapter();
			try
			{
				dataAdapter.SelectCommand = (SqlCommand)command;
				if (tableNames != null && tableNames.Length > 0)
				{
					string tableName = "Table";
					for (int tableIndex = 0; tableIndex < tableNames.Length; tableIndex++)
					{
						if ( tableNames[tableIndex] == null || tableNames[tableIndex].Length == 0 ) throw new ArgumentException("The tableNames parameter must contain a list of tables, a value was provided as null or empty string.", "tableNames");
						dataAdapter.TableMappings.Add(tableName, tableNames[tableIndex]);
						tableName += (tableIndex + 1).ToString();
					}
				}
				dataAdapter.Fill(dataSet);
			}
			finally
			{
				// Disposes the adapter whether Fill succeeds or throws.
				if (dataAdapter!=null) dataAdapter.Dispose();
			}
		}
		#endregion

		private static void AttachParameters(IDbCommand command, IDataParameter[] commandParameters)
		{
			if ( command == null ) throw new ArgumentNullException ( "command" );
			if ( commandParameters != null ) 
			{
				foreach (IDataParameter p in commandParameters) 
				{
					// Null entries are skipped rather than added.
					if ( p != null ) 
					{
						// Input parameters without a value are sent as DBNull
						if ( ( p.Direction == ParameterDirection.InputOutput || p.Direction == ParameterDirection.Input ) && ( p.Value == null ) ) 
						{
							p.Value = DBNull.Value;
						}
						command.Parameters.Add ( p );
					}
				}
			}
		}
	}
}
