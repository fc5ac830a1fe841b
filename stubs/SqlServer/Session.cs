// Stand-in for SQL Server, handing on to MariaDB: one TDS client connection and its MariaDB connection.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MySqlConnector;

namespace SqlServerStandIn
{
    class Message { public byte Type, Status; public byte[] Data; }

    class Param { public string Name; public bool ByRef; public TypeInfo Type; public object Value; public int Ordinal; }

    class Session
    {
        const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        const int More = 0x01, Error = 0x02, Count = 0x10, Attn = 0x20, CmdSelect = 0xC1, CmdOther = 0xC5;

        static int nextId = 50;
        readonly int spid = Interlocked.Increment(ref nextId);
        readonly TcpClient client;
        readonly NetworkStream net;
        readonly string mysqlBase;
        readonly BlockingCollection<Message> inbox = new BlockingCollection<Message>();
        MySqlConnection db;
        volatile MySqlCommand running;
        volatile bool attention;
        int packetSize = 4096, packetId;
        string loginDb = "", currentDb = "";
        bool fmtOnly;
        long transactionId;

        public Session(TcpClient client, string mysqlBase)
        {
            this.client = client;
            this.mysqlBase = mysqlBase;
            net = client.GetStream();
        }

        public void Run()
        {
            new Thread(ReadLoop) { IsBackground = true, Name = "tds-read-" + spid }.Start();
            try
            {
                foreach (var msg in inbox.GetConsumingEnumerable()) Handle(msg);
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) { }
            catch (Exception e) { Console.Error.WriteLine($"[{spid}] {e}"); }
            finally
            {
                client.Close();
                db?.Dispose();
            }
        }

        // Reads whole messages; an ATTENTION also cancels the query that is running.
        void ReadLoop()
        {
            try
            {
                var header = new byte[8];
                while (true)
                {
                    var msg = new Message();
                    var data = new MemoryStream();
                    bool first = true;
                    do
                    {
                        if (!ReadExact(header, 8)) return;
                        int len = header[2] << 8 | header[3];
                        var payload = new byte[len - 8];
                        if (!ReadExact(payload, payload.Length)) return;
                        data.Write(payload, 0, payload.Length);
                        if (first) { msg.Type = header[0]; msg.Status = header[1]; first = false; }
                    } while ((header[1] & 0x01) == 0);
                    msg.Data = data.ToArray();
                    if (msg.Type == 0x06)
                    {
                        attention = true;
                        try { running?.Cancel(); } catch (Exception) { }
                    }
                    inbox.Add(msg);
                }
            }
            catch (Exception) { }
            finally { inbox.CompleteAdding(); }
        }

        bool ReadExact(byte[] buf, int n)
        {
            for (int got = 0, r; got < n; got += r)
                if ((r = net.Read(buf, got, n - got)) == 0) return false;
            return true;
        }

        void Send(TdsWriter w)
        {
            var data = w.ToArray();
            int chunk = packetSize - 8;
            for (int off = 0; off == 0 || off < data.Length; off += chunk)
            {
                int n = Math.Min(chunk, data.Length - off);
                bool last = off + n >= data.Length;
                var pkt = new byte[n + 8];
                pkt[0] = 0x04; pkt[1] = (byte)(last ? 1 : 0);
                pkt[2] = (byte)((n + 8) >> 8); pkt[3] = (byte)(n + 8);
                pkt[4] = (byte)(spid >> 8); pkt[5] = (byte)spid;
                pkt[6] = (byte)(++packetId);
                Array.Copy(data, off, pkt, 8, n);
                net.Write(pkt, 0, pkt.Length);
                if (last) break;
            }
        }

        void Handle(Message msg)
        {
            if (msg.Type == 0x06)
            {
                attention = false;
                var a = new TdsWriter();
                a.Done(Done, Attn, 0, 0);
                Send(a);
                return;
            }
            var w = new TdsWriter();
            if (msg.Type == 0x12) PreLogin(w);
            else if (msg.Type == 0x10) Login(msg, w);
            else
            {
                if ((msg.Status & 0x18) != 0) Reset((msg.Status & 0x08) != 0, w);
                int headers = BitConverter.ToInt32(msg.Data, 0);
                var r = new TdsReader(msg.Data, headers);
                if (msg.Type == 0x01) Batch(r.Ucs((msg.Data.Length - headers) / 2), w);
                else if (msg.Type == 0x03) Rpc(r, w);
                else if (msg.Type == 0x0E) TransMgr(r, w);
                else { w.Error(50000, 16, $"TDS message type 0x{msg.Type:X2} is not supported", ""); w.Done(Done, Error, 0, 0); }
            }
            if (!attention) Send(w);
        }

        void PreLogin(TdsWriter w)
        {
            // VERSION 15.0.2000, ENCRYPTION NOT_SUP, INSTOPT ok, THREADID empty, MARS off.
            byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                w.U8(i); w.U8(offset >> 8); w.U8(offset); w.U8(options[i].Length >> 8); w.U8(options[i].Length);
                offset += options[i].Length;
            }
            w.U8(0xFF);
            foreach (var o in options) w.Bytes(o);
        }

        void Login(Message msg, TdsWriter w)
        {
            var r = new TdsReader(msg.Data, 8);
            packetSize = Math.Clamp(r.I32(), 512, 32767);
            // Only the packet size and the database name are read from LOGIN7. The user name and
            // password are never checked, so any login succeeds if the MariaDB connection opens.
            // SQL Server authenticates them and answers error 18456 when they fail.
            r.Pos = 68;
            int dbOffset = r.U16(), dbLen = r.U16();
            r.Pos = dbOffset;
            loginDb = currentDb = r.Ucs(dbLen);
            try { EnsureOpen(); }
            catch (Exception e)
            {
                w.Error(18456, 14, $"Login failed: {e.Message}", "");
                w.Done(Done, Error, 0, 0);
                return;
            }
            w.EnvChange(1, loginDb, "master");
            w.Bytes(new byte[] { 0xE3, 0x08, 0x00, 0x07, 0x05 });
            w.Bytes(TypeInfo.Collation);
            w.U8(0);
            w.Token(0xAD, t =>
            {
                t.U8(1); t.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                t.BVarChar("Microsoft SQL Server"); t.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
            });
            w.Done(Done, 0, 0, 0);
        }

        // RESETCONNECTION: a pooled connection is reused; start a clean session in the login database.
        void Reset(bool full, TdsWriter w)
        {
            try
            {
                EnsureOpen();
                if (full) db.ResetConnectionAsync().GetAwaiter().GetResult();
                db.ChangeDatabase(loginDb);
            }
            catch (Exception e) { Console.Error.WriteLine($"[{spid}] reset: {e.Message}"); db.Dispose(); db = null; }
            currentDb = loginDb;
            fmtOnly = false;
            w.EnvChangeBytes(18, new byte[0], new byte[0]);
        }

        void EnsureOpen()
        {
            if (db != null && db.State == ConnectionState.Open) return;
            db?.Dispose();
            // Matched (not changed) rows, like SQL Server; T-SQL's START TRANSACTION/COMMIT pass as text; zero dates -> NULL.
            var cs = new MySqlConnectionStringBuilder(mysqlBase)
            {
                Database = currentDb, AllowUserVariables = true, IgnoreCommandTransaction = true, UseAffectedRows = false,
                ConvertZeroDateTime = true, GuidFormat = MySqlGuidFormat.None, DefaultCommandTimeout = 0,
            };
            db = new MySqlConnection(cs.ConnectionString);
            db.Open();
        }

        void Batch(string sql, TdsWriter w)
        {
            int start = w.Length;
            try
            {
                EnsureOpen();
                var use = TSql.UseDatabase(sql);
                if (use != null)
                {
                    db.ChangeDatabase(use);
                    w.EnvChange(1, use, currentDb);
                    currentDb = use;
                    w.Done(Done, 0, 0, 0);
                    return;
                }
                string text = TSql.Translate(sql, ref fmtOnly, out bool schemaOnly);
                long affected = -1;
                if (text.Trim().Trim(';').Length > 0)
                    affected = Execute(new MySqlCommand(text, db), w, Done, schemaOnly);
                if (affected >= 0) w.Done(Done, Count, CmdOther, affected);
                else w.Done(Done, 0, 0, 0);
            }
            catch (Exception e)
            {
                WriteError(e, w, start, "");
                w.Done(Done, Error, 0, 0);
            }
        }

        /// <summary>
        /// Runs a command and writes every result set (COLMETADATA, ROWs, a DONE/DONEINPROC with the row count).
        /// Returns the rows affected, or -1. A failure drops only the result set that was being read.
        /// </summary>
        long Execute(MySqlCommand cmd, TdsWriter w, byte doneToken, bool schemaOnly)
        {
            running = cmd;
            try
            {
                using var rdr = cmd.ExecuteReader();
                do
                {
                    if (rdr.FieldCount == 0) continue;
                    var rows = new List<object[]>();
                    while (rdr.Read())
                    {
                        var values = new object[rdr.FieldCount];
                        for (int i = 0; i < values.Length; i++) values[i] = ReadValue(rdr, i);
                        rows.Add(values);
                    }
                    if (schemaOnly) rows.Clear();
                    var types = ResultColumns.Types(rdr, rows);
                    w.U8(0x81); w.U16(types.Length);
                    for (int i = 0; i < types.Length; i++)
                    {
                        // Every column goes out with user type 0, flags 0x0009 and no table name,
                        // so each one is reported as nullable whatever MariaDB says. SQL Server
                        // reports each column's real nullability.
                        w.I32(0); w.U16(0x0009); w.Bytes(types[i].Raw); w.BVarChar(rdr.GetName(i));
                    }
                    foreach (var row in rows)
                    {
                        w.U8(0xD1);
                        for (int i = 0; i < types.Length; i++) w.Value(types[i], row[i]);
                    }
                    w.Done(doneToken, More | Count, CmdSelect, rows.Count);
                } while (rdr.NextResult());
                return rdr.RecordsAffected;
            }
            finally { running = null; }
        }

        static object ReadValue(MySqlDataReader rdr, int i)
        {
            try { return rdr.GetValue(i); }
            catch (Exception) when (rdr.GetFieldType(i) == typeof(DateTime)) { return DBNull.Value; } // invalid dates
        }

        void WriteError(Exception e, TdsWriter w, int start, string proc)
        {
            if (e is not MySqlException) { w.Truncate(start); Console.Error.WriteLine($"[{spid}] {e}"); }
            // Error numbers are MariaDB's own codes, or 50000, and the severity is 16 in every
            // case. They are not the SQL Server numbers and severities a client may test for.
            int number = e is MySqlException me ? me.Number : 50000;
            w.Error(number, 16, e.Message, proc);
        }

        void Rpc(TdsReader r, TdsWriter w)
        {
            while (r.Pos < r.Length)
            {
                int nameLen = r.U16();
                string name = nameLen == 0xFFFF ? null : r.Ucs(nameLen);
                int procId = nameLen == 0xFFFF ? r.U16() : 0;
                // The RPC option flags, such as WITH RECOMPILE, are read past and have no effect
                // here, unlike in SQL Server.
                r.U16(); // option flags
                var ps = new List<Param>();
                while (r.Pos < r.Length && PeekNotSeparator(r))
                {
                    var p = new Param { Ordinal = ps.Count, Name = r.BVarChar() };
                    int status = r.U8();
                    p.ByRef = (status & 0x01) != 0;
                    p.Type = r.ReadTypeInfo();
                    p.Value = r.ReadValue(p.Type);
                    if ((status & 0x02) != 0) p.Value = DBNull.Value;
                    ps.Add(p);
                }
                bool more = r.Pos < r.Length;
                if (more) r.U8();
                int start = w.Length;
                string proc = name == null ? "" : TSql.ProcName(name);
                try
                {
                    EnsureOpen();
                    // Of the special procedure ids, only 10 (sp_executesql) is served. SQL Server
                    // also serves the others, such as sp_prepare and sp_execute.
                    if (procId == 10 || proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) ExecuteSql(ps, w);
                    else if (name == null) throw new NotSupportedException($"RPC procedure id {procId} is not supported (only sp_executesql)");
                    else CallProcedure(proc, ps, w);
                    // The return status is always 0 here, whereas SQL Server sends the value the
                    // procedure returned.
                    w.U8(0x79); w.I32(0); // RETURNSTATUS
                    foreach (var p in ps.Where(p => p.ByRef))
                    {
                        w.U8(0xAC); w.U16(p.Ordinal); w.BVarChar(p.Name); w.U8(0x01); w.I32(0); w.U16(0);
                        w.Bytes(p.Type.Raw); w.Value(p.Type, p.Value);
                    }
                    w.Done(DoneProc, more ? More : 0, 0, 0);
                }
                catch (Exception e)
                {
                    WriteError(e, w, start, proc);
                    w.Done(DoneProc, Error | (more ? More : 0), 0, 0);
                }
            }
        }

        static bool PeekNotSeparator(TdsReader r)
        {
            byte b = r.U8();
            r.Pos--;
            return b != 0xFF && b != 0xFE;
        }

        // sp_executesql: parameter 0 is the statement, 1 the declarations, the rest are the named parameters.
        void ExecuteSql(List<Param> ps, TdsWriter w)
        {
            string sql = TSql.Translate(TdsWriter.Text(ps[0].Value), ref fmtOnly, out bool schemaOnly);
            var cmd = new MySqlCommand(sql, db);
            foreach (var p in ps.Skip(2)) cmd.Parameters.AddWithValue(p.Name, ToMySql(p.Value));
            long affected = Execute(cmd, w, DoneInProc, schemaOnly);
            if (affected >= 0) w.Done(DoneInProc, More | Count, CmdOther, affected);
        }

        // A stored procedure by name: CALL it with its declared parameters matched by name (absent ones NULL).
        void CallProcedure(string proc, List<Param> ps, TdsWriter w)
        {
            var declared = new List<(string Name, string Mode)>();
            var q = new MySqlCommand("SELECT PARAMETER_NAME, PARAMETER_MODE FROM information_schema.PARAMETERS " +
                "WHERE SPECIFIC_SCHEMA = DATABASE() AND SPECIFIC_NAME = @n AND ROUTINE_TYPE = 'PROCEDURE' " +
                "AND ORDINAL_POSITION > 0 ORDER BY ORDINAL_POSITION", db);
            q.Parameters.AddWithValue("@n", proc);
            using (var rdr = q.ExecuteReader())
                while (rdr.Read()) declared.Add((rdr.GetString(0), rdr.GetString(1)));

            var cmd = new MySqlCommand { Connection = db };
            var set = new StringBuilder();
            var args = new List<string>();
            var outs = new List<(Param P, string Var)>();
            for (int i = 0; i < declared.Count; i++)
            {
                var sent = ps.FirstOrDefault(p => p.Name.TrimStart('@').TrimEnd().Equals(declared[i].Name, StringComparison.OrdinalIgnoreCase));
                object value = sent == null ? DBNull.Value : ToMySql(sent.Value);
                cmd.Parameters.AddWithValue("@p" + i, value);
                if (declared[i].Mode == "IN") { args.Add("@p" + i); continue; }
                string v = "@_out" + i;
                set.Append($"SET {v} = {(declared[i].Mode == "INOUT" ? "@p" + i : "NULL")}; ");
                args.Add(v);
                if (sent != null && sent.ByRef) outs.Add((sent, v));
            }
            cmd.CommandText = $"{set}CALL `{proc.Replace("`", "``")}`({string.Join(", ", args)})";
            bool schemaOnly = fmtOnly;
            long affected = Execute(cmd, w, DoneInProc, schemaOnly);
            if (affected >= 0) w.Done(DoneInProc, More | Count, CmdOther, affected);
            if (outs.Count == 0) return;
            using var o = new MySqlCommand("SELECT " + string.Join(", ", outs.Select(x => x.Var)), db).ExecuteReader();
            o.Read();
            for (int i = 0; i < outs.Count; i++) outs[i].P.Value = o.GetValue(i);
        }

        static object ToMySql(object v) => v switch
        {
            Guid g => g.ToString(),
            DateTimeOffset d => d.DateTime,
            _ => v
        };

        void TransMgr(TdsReader r, TdsWriter w)
        {
            int type = r.U16();
            var descriptor = BitConverter.GetBytes(transactionId);
            try
            {
                EnsureOpen();
                if (type == 5)
                {
                    int iso = r.U8();
                    // Isolation code 5 (snapshot) is mapped to REPEATABLE READ, while SQL Server
                    // runs snapshot isolation. Code 0 leaves the level unchanged.
                    string[] levels = { null, "READ UNCOMMITTED", "READ COMMITTED", "REPEATABLE READ", "SERIALIZABLE", "REPEATABLE READ" };
                    if (iso > 0 && iso < levels.Length) new MySqlCommand($"SET TRANSACTION ISOLATION LEVEL {levels[iso]}", db).ExecuteNonQuery();
                    new MySqlCommand("START TRANSACTION", db).ExecuteNonQuery();
                    w.EnvChangeBytes(8, BitConverter.GetBytes(++transactionId), new byte[0]);
                }
                else if (type == 7 || type == 8)
                {
                    // Only the request type is read; the other fields of the commit or rollback
                    // request, such as the transaction name, are ignored. Other requests that SQL
                    // Server accepts, such as save points, are refused.
                    new MySqlCommand(type == 7 ? "COMMIT" : "ROLLBACK", db).ExecuteNonQuery();
                    w.EnvChangeBytes((byte)(type == 7 ? 9 : 10), new byte[0], descriptor);
                }
                else throw new NotSupportedException($"Transaction request {type} is not supported");
                w.Done(Done, 0, 0, 0);
            }
            catch (Exception e)
            {
                WriteError(e, w, w.Length, "");
                w.Done(Done, Error, 0, 0);
            }
        }
    }
}
