// Stand-in for SQL Server (not the real product): one client connection speaking TDS 7.4 without
// encryption: PRELOGIN, LOGIN7, SQL batches, RPC (sp_executesql, prepared statements, procedures),
// transaction manager requests and attention.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    internal sealed class TdsConnection
    {
        private const byte PacketSqlBatch = 0x01;
        private const byte PacketRpc = 0x03;
        private const byte PacketReply = 0x04;
        private const byte PacketAttention = 0x06;
        private const byte PacketTransaction = 0x0E;
        private const byte PacketLogin7 = 0x10;
        private const byte PacketPrelogin = 0x12;
        private const byte StatusEom = 0x01;
        private const byte StatusResetConnection = 0x08;
        private const byte StatusResetConnectionSkipTran = 0x10;

        private const int ProcExecuteSql = 10;
        private const int ProcPrepare = 11;
        private const int ProcExecute = 12;
        private const int ProcPrepExec = 13;
        private const int ProcUnprepare = 15;

        private readonly TcpClient client;
        private readonly Stream stream;
        private readonly Engine engine;
        private readonly int spid;
        private int packetSize = 4096;
        private byte packetId;
        private Session session;
        private string loginDatabase;
        private readonly Dictionary<int, string> prepared = new Dictionary<int, string>();
        private int nextHandle = 1;

        public TdsConnection(TcpClient client, Engine engine, int spid)
        {
            this.client = client;
            this.engine = engine;
            this.spid = spid;
            client.NoDelay = true;
            stream = client.GetStream();
        }

        /// <summary>Serves the connection until the client goes away; never throws.</summary>
        public void Run()
        {
            try
            {
                byte type;
                byte status;
                byte[] message;
                while (ReadMessage(out type, out status, out message))
                {
                    if (type == PacketPrelogin)
                    {
                        Prelogin();
                        continue;
                    }
                    if (type == PacketLogin7)
                    {
                        if (!Login(message)) break;
                        continue;
                    }
                    if (type == PacketAttention)
                    {
                        // Each request runs to completion before the next read, so an attention
                        // only gets its acknowledgement and nothing is cancelled. SQL Server first
                        // cancels the running request.
                        TdsWriter attention = new TdsWriter();
                        TdsSink.Done(attention, TdsSink.TokenDone, TdsSink.DoneAttention, 0, 0);
                        Send(PacketReply, attention.ToArray());
                        continue;
                    }
                    if (session == null) break;
                    // With a transaction open, the skip-transaction reset flag leaves the whole
                    // session as it is, whereas SQL Server still resets everything but the
                    // transaction. No ENVCHANGE acknowledging a reset is sent either, unlike SQL
                    // Server.
                    if ((status & StatusResetConnection) != 0) ResetConnection();
                    else if ((status & StatusResetConnectionSkipTran) != 0 && session.TransactionId == 0) ResetConnection();
                    TdsWriter w = new TdsWriter();
                    try
                    {
                        if (type == PacketSqlBatch) SqlBatch(message, w);
                        else if (type == PacketRpc) Rpc(message, w);
                        else if (type == PacketTransaction) TransactionRequest(message, w);
                        else throw new NotSupportedException("TDS packet type 0x" + type.ToString("X2") + " is not supported by the stand-in");
                    }
                    catch (Exception e)
                    {
                        w.Clear();
                        // Every failure goes out as error number 0 with severity 16, not the
                        // specific number SQL Server would send.
                        TdsSink.Message(w, 0xAA, 0, 16, "stand-in server error: " + e.Message, "");
                        TdsSink.Done(w, TdsSink.TokenDone, TdsSink.DoneError, 0, 0);
                    }
                    Send(PacketReply, w.ToArray());
                }
            }
            catch (Exception e)
            {
                if (!(e is IOException) && !(e is SocketException) && !(e is ObjectDisposedException))
                    Console.Error.WriteLine("connection " + spid + ": " + e);
            }
            finally
            {
                try
                {
                    if (session != null) session.Close();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("connection " + spid + ": closing the session: " + e.Message);
                }
                client.Close();
            }
        }

        // ---- packets ----

        private bool ReadExactly(byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0) return false;
                read += n;
            }
            return true;
        }

        /// <summary>Reads packets up to the end of one message; false when the client has gone.</summary>
        private bool ReadMessage(out byte type, out byte status, out byte[] message)
        {
            type = 0;
            status = 0;
            message = null;
            MemoryStream data = new MemoryStream();
            byte[] header = new byte[8];
            bool first = true;
            while (true)
            {
                if (!ReadExactly(header, 8)) return false;
                int length = (header[2] << 8) | header[3];
                if (length < 8) return false;
                byte[] body = new byte[length - 8];
                if (!ReadExactly(body, body.Length)) return false;
                if (first)
                {
                    type = header[0];
                    status = header[1];
                    first = false;
                }
                data.Write(body, 0, body.Length);
                if ((header[1] & StatusEom) != 0) break;
            }
            message = data.ToArray();
            return true;
        }

        private void Send(byte type, byte[] payload)
        {
            int chunk = packetSize - 8;
            int offset = 0;
            do
            {
                int n = Math.Min(chunk, payload.Length - offset);
                bool last = offset + n >= payload.Length;
                byte[] packet = new byte[n + 8];
                packet[0] = type;
                packet[1] = last ? StatusEom : (byte)0;
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                packet[4] = (byte)(spid >> 8);
                packet[5] = (byte)spid;
                packet[6] = ++packetId;
                packet[7] = 0;
                Array.Copy(payload, offset, packet, 8, n);
                stream.Write(packet, 0, packet.Length);
                offset += n;
            }
            while (offset < payload.Length);
            stream.Flush();
        }

        // ---- login ----

        private void Prelogin()
        {
            // Options: VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS; then their data.
            byte[][] values =
            {
                new byte[] { 15, 0, 0x07, 0xD0, 0, 0 },
                new byte[] { 0x02 },
                new byte[] { 0x00 },
                new byte[0],
                new byte[] { 0x00 },
            };
            // The ENCRYPTION value 0x02 refuses TLS and MARS is reported off, where SQL Server can
            // offer both.
            TdsWriter w = new TdsWriter();
            int offset = values.Length * 5 + 1;
            for (int i = 0; i < values.Length; i++)
            {
                w.Byte(i);
                w.Byte(offset >> 8);
                w.Byte(offset);
                w.Byte(values[i].Length >> 8);
                w.Byte(values[i].Length);
                offset += values[i].Length;
            }
            w.Byte(0xFF);
            foreach (byte[] v in values) w.Bytes(v);
            Send(PacketReply, w.ToArray());
        }

        private bool Login(byte[] login)
        {
            // The user name and password in LOGIN7 are never read, so any login succeeds once the
            // database opens. SQL Server authenticates them.
            TdsReader r = new TdsReader(login, 8);
            int requestedPacketSize = r.Int();
            string database = LoginString(login, 68);
            if (string.IsNullOrEmpty(database)) database = "master";

            TdsWriter w = new TdsWriter();
            try
            {
                session = engine.OpenSession(database);
                loginDatabase = database;
            }
            catch (Exception e)
            {
                TdsSink.Message(w, 0xAA, 4060, 11,
                    "Cannot open database \"" + database + "\" requested by the login. The login failed. (" + e.Message + ")", "");
                TdsSink.Done(w, TdsSink.TokenDone, TdsSink.DoneError, 0, 0);
                Send(PacketReply, w.ToArray());
                return false;
            }

            EnvChange(w, 1, Encoding.Unicode.GetBytes(session.Database), Encoding.Unicode.GetBytes("master"), true);
            TdsSink.Message(w, 0xAB, 5701, 0, "Changed database context to '" + session.Database + "'.", "");
            EnvChange(w, 7, TdsType.Collation, new byte[0], false);
            EnvChange(w, 2, Encoding.Unicode.GetBytes("us_english"), new byte[0], true);

            w.Byte(0xAD); // LOGINACK
            long at = w.Position;
            w.UShort(0);
            w.Byte(1); // SQL_TSQL
            w.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // TDS 7.4
            w.BVarChar("Microsoft SQL Server");
            w.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
            w.PatchUShort(at, (int)(w.Position - at - 2));

            int size = requestedPacketSize >= 512 && requestedPacketSize <= 32767 ? requestedPacketSize : 4096;
            EnvChange(w, 4, Encoding.Unicode.GetBytes(size.ToString()), Encoding.Unicode.GetBytes("4096"), true);
            TdsSink.Done(w, TdsSink.TokenDone, 0, 0, 0);
            Send(PacketReply, w.ToArray());
            packetSize = size;
            return true;
        }

        /// <summary>A string of LOGIN7 given by its offset/length pair at position at.</summary>
        private static string LoginString(byte[] login, int at)
        {
            int offset = login[at] | (login[at + 1] << 8);
            int chars = login[at + 2] | (login[at + 3] << 8);
            if (chars == 0 || offset + chars * 2 > login.Length) return "";
            return Encoding.Unicode.GetString(login, offset, chars * 2);
        }

        /// <summary>What sp_reset_connection does: a fresh session in the login database.</summary>
        private void ResetConnection()
        {
            session.Close();
            session = engine.OpenSession(loginDatabase);
            prepared.Clear();
        }

        /// <summary>ENVCHANGE; text values are B_VARCHAR (length in characters), others B_VARBYTE.</summary>
        private static void EnvChange(TdsWriter w, int type, byte[] newValue, byte[] oldValue, bool text)
        {
            w.Byte(0xE3);
            long at = w.Position;
            w.UShort(0);
            w.Byte(type);
            w.Byte(text ? newValue.Length / 2 : newValue.Length);
            w.Bytes(newValue);
            w.Byte(text ? oldValue.Length / 2 : oldValue.Length);
            w.Bytes(oldValue);
            w.PatchUShort(at, (int)(w.Position - at - 2));
        }

        // ---- requests ----

        /// <summary>ENVCHANGE tokens for a change of database or transaction during a request.
        /// ended: the request ended the transaction it started in (commit or rollback), whatever the id is now.</summary>
        private byte[] EnvChanges(string database, long transaction, bool rolledBack, bool ended = false)
        {
            TdsWriter w = new TdsWriter();
            if (!string.Equals(session.Database, database, StringComparison.Ordinal))
            {
                EnvChange(w, 1, Encoding.Unicode.GetBytes(session.Database ?? ""), Encoding.Unicode.GetBytes(database ?? ""), true);
                TdsSink.Message(w, 0xAB, 5701, 0, "Changed database context to '" + session.Database + "'.", "");
            }
            long now = session.TransactionId;
            if (now != transaction || (ended && transaction != 0))
            {
                if (transaction != 0) EnvChange(w, rolledBack ? 10 : 9, new byte[0], BitConverter.GetBytes(transaction), false);
                if (now != 0) EnvChange(w, 8, BitConverter.GetBytes(now), new byte[0], false);
            }
            return w.ToArray();
        }

        private void SqlBatch(byte[] message, TdsWriter w)
        {
            TdsReader r = new TdsReader(message, 0);
            r.SkipAllHeaders();
            string sql = Encoding.Unicode.GetString(message, r.Position, message.Length - r.Position);
            string database = session.Database;
            long transaction = session.TransactionId;
            TdsSink sink = new TdsSink(w, false, null);
            try
            {
                session.ExecuteBatch(sql, new List<Param>(), sink);
            }
            catch (Exception e)
            {
                sink.Error(0, 16, "stand-in server error: " + e.Message);
            }
            // A batch counts as rolled back whenever it had an error or its text contains ROLLBACK
            // anywhere, comments and strings included. SQL Server reports what the transaction
            // actually did.
            bool rolledBack = sink.AnyError || sql.IndexOf("ROLLBACK", StringComparison.OrdinalIgnoreCase) >= 0;
            sink.FinishBatch(EnvChanges(database, transaction, rolledBack));
        }

        private sealed class RpcCall
        {
            public string Name;
            public int ProcId;
            public List<Param> Params = new List<Param>();
        }

        private void Rpc(byte[] message, TdsWriter w)
        {
            TdsReader r = new TdsReader(message, 0);
            r.SkipAllHeaders();
            List<RpcCall> calls = new List<RpcCall>();
            while (!r.AtEnd)
            {
                RpcCall call = new RpcCall();
                int nameLength = r.UShort();
                if (nameLength == 0xFFFF) call.ProcId = r.UShort();
                else call.Name = r.Unicode(nameLength);
                r.UShort(); // option flags
                while (!r.AtEnd && r.Peek() != 0xFF && r.Peek() != 0xFE && r.Peek() != 0x80)
                {
                    Param p = new Param();
                    p.Name = r.BVarChar();
                    byte status = r.Byte();
                    p.IsOutput = (status & 0x01) != 0;
                    r.TypedValue(out p.Type, out p.Value);
                    call.Params.Add(p);
                }
                if (!r.AtEnd) r.Byte(); // batch separator
                calls.Add(call);
            }
            for (int i = 0; i < calls.Count; i++) Execute(calls[i], w, i < calls.Count - 1);
        }

        private static int ProcIdOf(string name)
        {
            if (name == null) return 0;
            string n = name.ToLowerInvariant().Replace("[", "").Replace("]", "");
            if (n.StartsWith("sys.")) n = n.Substring(4);
            else if (n.StartsWith("dbo.")) n = n.Substring(4);
            switch (n)
            {
                case "sp_executesql": return ProcExecuteSql;
                case "sp_prepare": return ProcPrepare;
                case "sp_execute": return ProcExecute;
                case "sp_prepexec": return ProcPrepExec;
                case "sp_unprepare": return ProcUnprepare;
                default: return 0;
            }
        }

        private void Execute(RpcCall call, TdsWriter w, bool more)
        {
            int procId = call.ProcId != 0 ? call.ProcId : ProcIdOf(call.Name);
            string name = call.Name ?? ("sp_" + procId);
            string database = session.Database;
            long transaction = session.TransactionId;
            TdsSink sink = new TdsSink(w, true, call.ProcId != 0 ? "" : name);
            List<Param> ps = call.Params;
            bool returnStatus = procId == 0;
            try
            {
                switch (procId)
                {
                    case ProcExecuteSql:
                        if (ps.Count == 0) throw new ArgumentException("sp_executesql needs @stmt");
                        session.ExecuteBatch(Text(ps[0].Value), Arguments(ps, 2, ps.Count > 1 ? Text(ps[1].Value) : ""), sink);
                        break;
                    case ProcPrepare:
                    case ProcPrepExec:
                    {
                        if (ps.Count < 3) throw new ArgumentException("sp_prepexec needs @handle, @params and @stmt");
                        int handle = nextHandle++;
                        prepared[handle] = Text(ps[2].Value) + "\u0000" + Text(ps[1].Value);
                        sink.OutputParam(new Param { Name = ps[0].Name, Type = new SqlType { DbType = System.Data.SqlDbType.Int }, Value = handle, IsOutput = true });
                        if (procId == ProcPrepExec) session.ExecuteBatch(Text(ps[2].Value), Arguments(ps, 3, Text(ps[1].Value)), sink);
                        break;
                    }
                    case ProcExecute:
                    {
                        string statement;
                        if (ps.Count < 1 || !prepared.TryGetValue(Convert.ToInt32(ps[0].Value), out statement))
                            throw new ArgumentException("sp_execute: unknown handle");
                        string[] parts = statement.Split('\u0000');
                        session.ExecuteBatch(parts[0], Arguments(ps, 1, parts[1]), sink);
                        break;
                    }
                    case ProcUnprepare:
                        if (ps.Count > 0 && !(ps[0].Value is DBNull)) prepared.Remove(Convert.ToInt32(ps[0].Value));
                        break;
                    default:
                        if (call.ProcId != 0) throw new NotSupportedException("RPC procedure id " + call.ProcId + " is not supported by the stand-in");
                        session.ExecuteProc(call.Name, ps, sink);
                        break;
                }
            }
            catch (Exception e)
            {
                sink.Error(0, 16, "stand-in server error: " + e.Message);
            }
            sink.FinishProc(EnvChanges(database, transaction, sink.AnyError), ps, returnStatus, more);
        }

        private static string Text(object value)
        {
            return value == null || value is DBNull ? "" : value.ToString();
        }

        /// <summary>The statement's parameters: the RPC's from index start, unnamed ones named from @params.</summary>
        private static List<Param> Arguments(List<Param> ps, int start, string declaration)
        {
            List<Param> list = new List<Param>();
            List<string> declared = null;
            for (int i = start; i < ps.Count; i++)
            {
                Param p = ps[i];
                if (string.IsNullOrEmpty(p.Name))
                {
                    if (declared == null) declared = DeclaredNames(declaration);
                    int k = i - start;
                    if (k < declared.Count) p.Name = declared[k];
                }
                list.Add(p);
            }
            return list;
        }

        /// <summary>The parameter names of an @params declaration such as "@a int, @b decimal(10,2) output".</summary>
        private static List<string> DeclaredNames(string declaration)
        {
            List<string> names = new List<string>();
            int depth = 0;
            bool expectName = true;
            for (int i = 0; i < declaration.Length; i++)
            {
                char c = declaration[i];
                if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (c == ',' && depth == 0) expectName = true;
                else if (c == '@' && expectName)
                {
                    int j = i + 1;
                    while (j < declaration.Length && (char.IsLetterOrDigit(declaration[j]) || declaration[j] == '_' || declaration[j] == '@' || declaration[j] == '#' || declaration[j] == '$')) j++;
                    names.Add(declaration.Substring(i, j - i));
                    expectName = false;
                    i = j - 1;
                }
            }
            return names;
        }

        private void TransactionRequest(byte[] message, TdsWriter w)
        {
            TdsReader r = new TdsReader(message, 0);
            r.SkipAllHeaders();
            int request = r.UShort();
            string database = session.Database;
            long transaction = session.TransactionId;
            TdsSink sink = new TdsSink(w, false, null);
            bool rolledBack = false;
            try
            {
                switch (request)
                {
                    case 5: // TM_BEGIN_XACT
                        session.Begin();
                        break;
                    case 7: // TM_COMMIT_XACT
                    case 8: // TM_ROLLBACK_XACT
                    {
                        r.BVarChar(); // name
                        int flags = r.AtEnd ? 0 : r.Byte();
                        if (request == 7) session.Commit();
                        else
                        {
                            session.Rollback();
                            rolledBack = true;
                        }
                        if ((flags & 0x01) != 0) session.Begin(); // fBeginXact: a new transaction right away
                        break;
                    }
                    case 9: // TM_SAVE_XACT
                        // Save points, which SQL Server supports, are refused here. So is every
                        // other transaction manager request except begin, commit and rollback.
                        throw new NotSupportedException("save points are not supported by the stand-in");
                    default:
                        throw new NotSupportedException("transaction manager request " + request + " is not supported by the stand-in");
                }
            }
            catch (Exception e)
            {
                sink.Error(0, 16, e.Message);
            }
            sink.FinishBatch(EnvChanges(database, transaction, rolledBack, (request == 7 || request == 8) && !sink.AnyError));
        }
    }
}
