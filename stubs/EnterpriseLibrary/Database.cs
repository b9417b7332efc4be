// Stand-in for Enterprise Library's Data Access Application Block (not the real library, which no
// package registry here serves): only the members that the data-access layer calls, doing their work
// through ADO.NET.
using System;
using System.Data;
using System.Data.Common;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    /// <summary>How UpdateDataSet goes on after a row fails.</summary>
    public enum UpdateBehavior
    {
        Standard,
        Continue,
        Transactional
    }

    /// <summary>A database reached through one connection string and one ADO.NET provider.</summary>
    public abstract class Database
    {
        private readonly string connectionString;
        private readonly DbProviderFactory dbProviderFactory;

        protected Database(string connectionString, DbProviderFactory dbProviderFactory)
        {
            if (string.IsNullOrEmpty(connectionString)) throw new ArgumentException("The connection string is empty.", "connectionString");
            if (dbProviderFactory == null) throw new ArgumentNullException("dbProviderFactory");
            this.connectionString = connectionString;
            this.dbProviderFactory = dbProviderFactory;
        }

        public string ConnectionString
        {
            get { return connectionString; }
        }

        public DbProviderFactory DbProviderFactory
        {
            get { return dbProviderFactory; }
        }

        public virtual DbConnection CreateConnection()
        {
            DbConnection connection = dbProviderFactory.CreateConnection();
            connection.ConnectionString = connectionString;
            return connection;
        }

        public DbCommand GetSqlStringCommand(string query)
        {
            return CreateCommand(CommandType.Text, query);
        }

        public DbCommand GetStoredProcCommand(string storedProcedureName)
        {
            return CreateCommand(CommandType.StoredProcedure, storedProcedureName);
        }

        /// <summary>A stored-procedure command whose parameters, found on the server, take the values in order.</summary>
        public DbCommand GetStoredProcCommand(string storedProcedureName, params object[] parameterValues)
        {
            DbCommand command = GetStoredProcCommand(storedProcedureName);
            // Parameters are fetched from the server on every call in this stub. Enterprise
            // Library caches them per procedure and asks only once.
            DiscoverParameters(command);
            int first = UserParametersStartIndex();
            if (command.Parameters.Count - first != parameterValues.Length)
                throw new InvalidOperationException("The number of parameters does not match the number of values for stored procedure " + storedProcedureName + ".");
            for (int i = 0; i < parameterValues.Length; i++)
                command.Parameters[first + i].Value = parameterValues[i] ?? DBNull.Value;
            return command;
        }

        /// <summary>A stored-procedure command whose parameters, found on the server, read the given source columns in order.</summary>
        public DbCommand GetStoredProcCommandWithSourceColumns(string storedProcedureName, params string[] sourceColumns)
        {
            DbCommand command = GetStoredProcCommand(storedProcedureName);
            DiscoverParameters(command);
            int first = UserParametersStartIndex();
            for (int i = 0; i < sourceColumns.Length && first + i < command.Parameters.Count; i++)
            {
                command.Parameters[first + i].SourceColumn = sourceColumns[i];
                command.Parameters[first + i].SourceVersion = DataRowVersion.Current;
            }
            return command;
        }

        /// <summary>Fills the command's parameters from the procedure's definition on the server.</summary>
        public void DiscoverParameters(DbCommand command)
        {
            using (DbConnection connection = CreateConnection())
            {
                connection.Open();
                command.Connection = connection;
                DeriveParameters(command);
                command.Connection = null;
            }
        }

        protected abstract void DeriveParameters(DbCommand discoveryCommand);

        /// <summary>Where the caller's parameters start after discovery (1 where the provider adds a return value first).</summary>
        protected virtual int UserParametersStartIndex()
        {
            return 0;
        }

        protected virtual string BuildParameterName(string name)
        {
            return name;
        }

        public void AddParameter(DbCommand command, string name, DbType dbType, int size, ParameterDirection direction,
            bool nullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = BuildParameterName(name);
            parameter.DbType = dbType;
            parameter.Size = size;
            parameter.Direction = direction;
            parameter.IsNullable = nullable;
            ((IDbDataParameter)parameter).Precision = precision;
            ((IDbDataParameter)parameter).Scale = scale;
            parameter.SourceColumn = sourceColumn;
            parameter.SourceVersion = sourceVersion;
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        public void AddParameter(DbCommand command, string name, DbType dbType, ParameterDirection direction, string sourceColumn, DataRowVersion sourceVersion, object value)
        {
            AddParameter(command, name, dbType, 0, direction, false, 0, 0, sourceColumn, sourceVersion, value);
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType)
        {
            AddParameter(command, name, dbType, ParameterDirection.Input, string.Empty, DataRowVersion.Default, null);
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType, object value)
        {
            AddParameter(command, name, dbType, ParameterDirection.Input, string.Empty, DataRowVersion.Default, value);
        }

        public void AddInParameter(DbCommand command, string name, DbType dbType, string sourceColumn, DataRowVersion sourceVersion)
        {
            AddParameter(command, name, dbType, 0, ParameterDirection.Input, true, 0, 0, sourceColumn, sourceVersion, null);
        }

        public void AddOutParameter(DbCommand command, string name, DbType dbType, int size)
        {
            AddParameter(command, name, dbType, size, ParameterDirection.Output, true, 0, 0, string.Empty, DataRowVersion.Default, DBNull.Value);
        }

        public object GetParameterValue(DbCommand command, string name)
        {
            return command.Parameters[BuildParameterName(name)].Value;
        }

        public void SetParameterValue(DbCommand command, string parameterName, object value)
        {
            command.Parameters[BuildParameterName(parameterName)].Value = value ?? DBNull.Value;
        }

        public DbDataAdapter GetDataAdapter()
        {
            return dbProviderFactory.CreateDataAdapter();
        }

        public int ExecuteNonQuery(DbCommand command, DbTransaction transaction)
        {
            return Run(command, transaction, c => c.ExecuteNonQuery());
        }

        public object ExecuteScalar(DbCommand command)
        {
            return Run(command, null, c => c.ExecuteScalar());
        }

        public object ExecuteScalar(DbCommand command, DbTransaction transaction)
        {
            return Run(command, transaction, c => c.ExecuteScalar());
        }

        /// <summary>A reader over its own connection, which closes with the reader.</summary>
        public IDataReader ExecuteReader(DbCommand command)
        {
            DbConnection connection = CreateConnection();
            try
            {
                connection.Open();
                command.Connection = connection;
                return command.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }

        public IDataReader ExecuteReader(DbCommand command, DbTransaction transaction)
        {
            // With a null transaction, this stub reads over a connection of its own. Enterprise
            // Library's overload that takes a transaction throws on null.
            if (transaction == null)
                return ExecuteReader(command);
            Enlist(command, transaction);
            return command.ExecuteReader();
        }

        public DataSet ExecuteDataSet(DbCommand command, DbTransaction transaction)
        {
            DataSet dataSet = new DataSet();
            dataSet.Locale = System.Globalization.CultureInfo.InvariantCulture;
            LoadDataSet(command, dataSet, new[] { "Table" }, transaction);
            return dataSet;
        }

        public DataSet ExecuteDataSet(CommandType commandType, string commandText)
        {
            return ExecuteDataSet(CreateCommand(commandType, commandText), null);
        }

        public void LoadDataSet(DbCommand command, DataSet dataSet, string tableName, DbTransaction transaction)
        {
            LoadDataSet(command, dataSet, new[] { tableName }, transaction);
        }

        /// <summary>Fills the DataSet; the command's first result goes to the first name, the next to "Table1" mapped to the second, and so on.</summary>
        public void LoadDataSet(DbCommand command, DataSet dataSet, string[] tableNames, DbTransaction transaction)
        {
            if (tableNames == null || tableNames.Length == 0) throw new ArgumentException("No table names were given.", "tableNames");
            Run(command, transaction, c =>
            {
                using (DbDataAdapter adapter = GetDataAdapter())
                {
                    adapter.SelectCommand = c;
                    string systemName = "Table";
                    for (int i = 0; i < tableNames.Length; i++)
                    {
                        adapter.TableMappings.Add(systemName, tableNames[i]);
                        systemName = "Table" + (i + 1);
                    }
                    return adapter.Fill(dataSet);
                }
            });
        }

        /// <summary>Writes the table's changes with the given commands, on their own connection and transaction where they have none.</summary>
        public int UpdateDataSet(DataSet dataSet, string tableName, DbCommand insertCommand, DbCommand updateCommand, DbCommand deleteCommand, UpdateBehavior updateBehavior)
        {
            using (DbConnection connection = CreateConnection())
            {
                connection.Open();
                DbTransaction transaction = updateBehavior == UpdateBehavior.Transactional ? connection.BeginTransaction() : null;
                try
                {
                    using (DbDataAdapter adapter = GetDataAdapter())
                    {
                        adapter.ContinueUpdateOnError = updateBehavior == UpdateBehavior.Continue;
                        foreach (DbCommand command in new[] { insertCommand, updateCommand, deleteCommand })
                        {
                            // A command that already has a connection keeps it and its
                            // transaction, so it stays outside the transaction begun here.
                            // Enterprise Library gives every command passed in this connection.
                            if (command != null && command.Connection == null)
                            {
                                command.Connection = connection;
                                command.Transaction = transaction;
                            }
                        }
                        adapter.InsertCommand = insertCommand;
                        adapter.UpdateCommand = updateCommand;
                        adapter.DeleteCommand = deleteCommand;
                        int rows = adapter.Update(dataSet.Tables[tableName]);
                        if (transaction != null) transaction.Commit();
                        return rows;
                    }
                }
                catch
                {
                    if (transaction != null) transaction.Rollback();
                    throw;
                }
            }
        }

        private DbCommand CreateCommand(CommandType commandType, string commandText)
        {
            DbCommand command = dbProviderFactory.CreateCommand();
            command.CommandType = commandType;
            command.CommandText = commandText;
            return command;
        }

        private static void Enlist(DbCommand command, DbTransaction transaction)
        {
            command.Connection = transaction.Connection;
            command.Transaction = transaction;
        }

        /// <summary>Runs the work in the caller's transaction, or on a connection of its own.</summary>
        private T Run<T>(DbCommand command, DbTransaction transaction, Func<DbCommand, T> work)
        {
            // A null transaction gets a connection of its own in this stub. Enterprise Library's
            // overloads that take a transaction throw ArgumentNullException instead.
            if (transaction != null)
            {
                Enlist(command, transaction);
                return work(command);
            }
            using (DbConnection connection = CreateConnection())
            {
                connection.Open();
                command.Connection = connection;
                return work(command);
            }
        }
    }
}
