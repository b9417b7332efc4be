// Stand-in for SQL Server (not the real product): the seam between the TDS front (Tds*.cs) and the
// T-SQL engine over SQLite (Engine*.cs). Values cross it as plain .NET values: int, long, short, byte,
// bool, decimal, double, float, DateTime, string, byte[], Guid, or DBNull.Value.
using System.Collections.Generic;
using System.Data;

namespace SqlServerStandIn
{
    /// <summary>A SQL Server type as TDS describes it.</summary>
    public sealed class SqlType
    {
        public SqlDbType DbType;
        public int Size;          // characters or bytes; -1 for (max), text, ntext, image
        public byte Precision;
        public byte Scale;
    }

    /// <summary>A result column: its type and, for browse mode (SET NO_BROWSETABLE ON), where it comes from.</summary>
    public sealed class ColumnInfo
    {
        public string Name;
        public SqlType Type;
        public bool Nullable = true;
        public bool IsIdentity;
        public bool IsKey;        // part of the base table's primary key
        public bool Hidden;       // a key column added only for browse mode
        public string BaseTable;  // null when the column is computed
        public string BaseColumn;
    }

    /// <summary>A parameter of sp_executesql or of a procedure called by RPC.</summary>
    public sealed class Param
    {
        public string Name;       // with its '@'
        public SqlType Type;
        public object Value;
        public bool IsOutput;
    }

    /// <summary>What a request produces, in order; the TDS front turns each call into tokens.</summary>
    public interface IResultSink
    {
        /// <summary>One result set. browse: the columns carry table and key info (TABNAME, COLINFO).</summary>
        void ResultSet(IReadOnlyList<ColumnInfo> columns, IEnumerable<object[]> rows, bool browse);
        /// <summary>A statement that changed rows (INSERT, UPDATE, DELETE, MERGE, SELECT INTO).</summary>
        void RowsAffected(long count);
        /// <summary>An error; number is SQL Server's (2627 duplicate key, 208 invalid object, 50000 RAISERROR).</summary>
        void Error(int number, byte severity, string message);
        /// <summary>A PRINT or informational message.</summary>
        void Info(string message);
        void ReturnStatus(int status);
        void OutputParam(Param p);
    }

    // The engine (Engine*.cs) provides:
    //   public sealed class Engine { public Engine(string dataDir); public Session OpenSession(string database); }
    //   public sealed class Session {
    //       public string Database { get; }               // the TDS front sends ENVCHANGE 1 when it changes
    //       public long TransactionId { get; }            // 0 when none; the front sends ENVCHANGE 8/9/10 on change
    //       public void ExecuteBatch(string sql, IReadOnlyList<Param> parameters, IResultSink sink); // batch or sp_executesql
    //       public void ExecuteProc(string name, IReadOnlyList<Param> parameters, IResultSink sink);   // RPC by name
    //       public void Begin(); public void Commit(); public void Rollback();                          // TM requests
    //       public void ChangeDatabase(string database);
    //       public void Close();                          // rolls back what is open, drops #temp tables
    //   }
    // All sessions share one SQLite connection; the engine serves one request at a time.
}
