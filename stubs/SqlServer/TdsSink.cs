// Stand-in for SQL Server (not the real product): turns what the engine reports (result sets, row
// counts, errors, messages, return status, output parameters) into TDS tokens.
using System;
using System.Collections.Generic;

namespace SqlServerStandIn
{
    internal sealed class TdsSink : IResultSink
    {
        public const string ServerName = "SQLSTANDIN";

        public const byte TokenDone = 0xFD;
        public const byte TokenDoneProc = 0xFE;
        public const byte TokenDoneInProc = 0xFF;
        public const int DoneMore = 0x01;
        public const int DoneError = 0x02;
        public const int DoneCount = 0x10;
        public const int DoneAttention = 0x20;
        private const int CmdSelect = 0xC1;
        private const int CmdInsert = 0xC3;

        private readonly TdsWriter w;
        private readonly bool inProc;
        private readonly string procName;

        private bool pending;
        private int pendingStatus;
        private int pendingCommand;
        private long pendingCount;

        public bool AnyError;
        public int? Status;
        public readonly List<Param> Outputs = new List<Param>();

        /// <param name="inProc">true inside an RPC: statements end with DONEINPROC, the RPC with DONEPROC.</param>
        public TdsSink(TdsWriter writer, bool inProc, string procName)
        {
            w = writer;
            this.inProc = inProc;
            this.procName = procName ?? "";
        }

        /// <summary>Writes the DONE of the previous statement, with DONE_MORE since more follows.</summary>
        public void Flush()
        {
            if (!pending) return;
            pending = false;
            Done(w, inProc ? TokenDoneInProc : TokenDone, pendingStatus | DoneMore, pendingCommand, pendingCount);
        }

        private void Pend(int status, int command, long count)
        {
            Flush();
            pending = true;
            pendingStatus = status;
            pendingCommand = command;
            pendingCount = count;
        }

        public void ResultSet(IReadOnlyList<ColumnInfo> columns, IEnumerable<object[]> rows, bool browse)
        {
            Flush();
            if (columns.Count == 0) return;
            long start = w.Position;
            long count = 0;
            try
            {
                TdsType[] types = new TdsType[columns.Count];
                w.Byte(0x81); // COLMETADATA
                w.UShort(columns.Count);
                for (int i = 0; i < columns.Count; i++)
                {
                    ColumnInfo c = columns[i];
                    types[i] = TdsType.ForColumn(c.Type, c.Nullable);
                    int flags = 0;
                    if (c.Nullable) flags |= 0x0001;
                    if (c.BaseTable != null || !browse) flags |= 0x0008; // updatable (SqlClient reads only this bit)
                    if (c.IsIdentity) flags |= 0x0010;
                    if (browse && c.BaseTable == null) flags |= 0x0020; // computed
                    if (c.Hidden) flags |= 0x2000;
                    if (c.IsKey) flags |= 0x4000;
                    w.Int(0); // user type
                    w.UShort(flags);
                    w.TypeInfo(types[i], c.BaseTable);
                    w.BVarChar(c.Name);
                }
                if (browse) BrowseInfo(columns);
                if (rows != null)
                {
                    foreach (object[] row in rows)
                    {
                        w.Byte(0xD1); // ROW
                        for (int i = 0; i < types.Length; i++) w.Value(types[i], i < row.Length ? row[i] : null);
                        count++;
                    }
                }
            }
            catch
            {
                w.Truncate(start);
                throw;
            }
            Pend(DoneCount, CmdSelect, count);
        }

        /// <summary>TABNAME and COLINFO: where each column comes from, for SqlDataReader.GetSchemaTable.</summary>
        private void BrowseInfo(IReadOnlyList<ColumnInfo> columns)
        {
            List<string> tables = new List<string>();
            foreach (ColumnInfo c in columns)
            {
                if (c.BaseTable != null && !tables.Exists(t => string.Equals(t, c.BaseTable, StringComparison.OrdinalIgnoreCase)))
                    tables.Add(c.BaseTable);
            }
            w.Byte(0xA4); // TABNAME
            long at = w.Position;
            w.UShort(0);
            foreach (string table in tables)
            {
                string[] parts = table.Split('.');
                w.Byte(parts.Length);
                foreach (string part in parts) w.UsVarChar(part);
            }
            w.PatchUShort(at, (int)(w.Position - at - 2));

            w.Byte(0xA5); // COLINFO
            at = w.Position;
            w.UShort(0);
            for (int i = 0; i < columns.Count; i++)
            {
                ColumnInfo c = columns[i];
                int table = c.BaseTable == null ? 0 : tables.FindIndex(t => string.Equals(t, c.BaseTable, StringComparison.OrdinalIgnoreCase)) + 1;
                int status = 0;
                if (c.BaseTable == null) status |= 0x04;  // EXPRESSION
                if (c.IsKey) status |= 0x08;              // KEY
                if (c.Hidden) status |= 0x10;             // HIDDEN
                bool differentName = c.BaseTable != null && c.BaseColumn != null && c.BaseColumn != c.Name;
                if (differentName) status |= 0x20;        // DIFFERENT_NAME
                w.Byte(i + 1);
                w.Byte(table);
                w.Byte(status);
                if (differentName) w.BVarChar(c.BaseColumn);
            }
            w.PatchUShort(at, (int)(w.Position - at - 2));
        }

        public void RowsAffected(long count)
        {
            Pend(DoneCount, CmdInsert, count);
        }

        public void Error(int number, byte severity, string message)
        {
            Flush();
            if (severity <= 10)
            {
                Message(w, 0xAB, number, severity, message, procName);
                return;
            }
            AnyError = true;
            Message(w, 0xAA, number, severity, message, procName);
            Pend(DoneError, 0, 0);
        }

        public void Info(string message)
        {
            Flush();
            Message(w, 0xAB, 0, 0, message, procName);
        }

        public void ReturnStatus(int status)
        {
            Status = status;
        }

        public void OutputParam(Param p)
        {
            Outputs.Add(p);
        }

        /// <summary>Ends a SQL batch: the last DONE goes without DONE_MORE. envChanges go before it.</summary>
        public void FinishBatch(byte[] envChanges)
        {
            if (envChanges.Length > 0 || !pending)
            {
                Flush();
                w.Bytes(envChanges);
                Done(w, TokenDone, AnyError ? DoneError : 0, 0, 0);
                return;
            }
            pending = false;
            Done(w, TokenDone, pendingStatus, pendingCommand, pendingCount);
        }

        /// <summary>Ends one RPC: RETURNSTATUS, RETURNVALUE per output parameter, DONEPROC.</summary>
        public void FinishProc(byte[] envChanges, IList<Param> requestParams, bool returnStatus, bool more)
        {
            Flush();
            w.Bytes(envChanges);
            if (Status.HasValue || (returnStatus && !AnyError))
            {
                w.Byte(0x79); // RETURNSTATUS
                w.Int(Status ?? 0);
            }
            foreach (Param p in Outputs) ReturnValue(p, requestParams);
            Done(w, TokenDoneProc, (AnyError ? DoneError : 0) | (more ? DoneMore : 0), 0, 0);
        }

        private void ReturnValue(Param p, IList<Param> requestParams)
        {
            string name = p.Name ?? "";
            if (!name.StartsWith("@")) name = "@" + name;
            int ordinal = 0;
            SqlType type = p.Type;
            for (int i = 0; i < requestParams.Count; i++)
            {
                if (string.Equals(requestParams[i].Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    ordinal = i;
                    if (type == null) type = requestParams[i].Type;
                    break;
                }
            }
            if (type == null) type = new SqlType { DbType = System.Data.SqlDbType.NVarChar, Size = -1 };
            TdsType t = TdsType.For(type, true);
            w.Byte(0xAC); // RETURNVALUE
            w.UShort(ordinal);
            w.BVarChar(name);
            w.Byte(0x01); // output parameter
            w.Int(0);     // user type
            w.UShort(0x0001);
            w.TypeInfo(t, null);
            w.Value(t, p.Value);
        }

        public static void Done(TdsWriter w, byte token, int status, int command, long count)
        {
            w.Byte(token);
            w.UShort(status);
            w.UShort(command);
            w.Long(count);
        }

        /// <summary>ERROR (0xAA) or INFO (0xAB).</summary>
        public static void Message(TdsWriter w, byte token, int number, byte severity, string message, string procName)
        {
            w.Byte(token);
            long at = w.Position;
            w.UShort(0);
            w.Int(number);
            // State here is always 1 and the line below is always 1; SQL Server sends the actual
            // error state and the line in the batch where the message arose.
            w.Byte(1); // state
            w.Byte(severity);
            message = message ?? "";
            if (message.Length > 4000) message = message.Substring(0, 4000);
            w.UsVarChar(message);
            // This is a fixed name; SQL Server sends its own server name here.
            w.BVarChar(ServerName);
            w.BVarChar(procName ?? "");
            w.Int(1); // line
            w.PatchUShort(at, (int)(w.Position - at - 2));
        }
    }
}
