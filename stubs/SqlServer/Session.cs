// Stand-in for SQL Server: a TDS listener on 127.0.0.1 that hands each statement to SQLite.
// Session.cs: one client connection - pre-login, login, SQL batches, RPC (sp_executesql) and
// transaction manager requests, each answered with what its own SQLite connection computed.
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlServerStandIn;

class Session
{
    static long lastTransaction;
    static readonly List<Session> sessions = new();
    readonly object gate = new();                                   // one request at a time on this session's connection
    readonly List<(string sql, Dictionary<string, object> pars)> lent = new();   // other sessions' writes run in this transaction
    readonly TcpClient client;
    readonly Stream net;
    readonly string dbPath;
    SqliteConnection db;
    sqlite3 h;
    int packetSize = 4096;
    bool fmtOnly;
    long transaction;
    bool wrote;     // the open transaction has written (or made a save point): it keeps SQLite's write lock and snapshot

    public Session(TcpClient client, string dbPath)
    {
        this.client = client;
        net = client.GetStream();
        this.dbPath = dbPath;
    }

    public void Run()
    {
        try
        {
            while (ReadMessage(out byte type, out bool reset, out byte[] payload))
            lock (gate)
            {
                if (reset) Reset();
                var w = new TdsWriter();
                switch (type)
                {
                    case 0x12: PreLogin(w); w.Send(net, packetSize); continue;
                    case 0x10: Login(payload, w); break;
                    case 0x01: Execute(SqlText(payload), null, 0xFD, w); break;
                    case 0x03: Rpc(payload, w); break;
                    case 0x0E: TransactionManager(payload, w); break;
                    case 0x06: w.Done(0xFD, 0x20, 0, 0); break;          // attention: DONE_ATTN
                    default: w.Error(50000, $"Packet type {type} is not supported by the SQL Server stand-in."); w.Done(0xFD, 0x02, 0, 0); break;
                }
                w.EndResponse();
                w.Send(net, packetSize);
                if (type == 0x10 && db != null) packetSize = requestedPacketSize;
            }
        }
        catch (IOException) { }
        catch (Exception e) { Console.Error.WriteLine("session ended: " + e); }
        finally
        {
            lock (sessions) sessions.Remove(this);
            lock (gate) if (h != null && raw.sqlite3_get_autocommit(h) == 0) { raw.sqlite3_exec(h, "ROLLBACK"); Relend(); }
            db?.Dispose();
            client.Dispose();
        }
    }

    /// <summary>Reads packets up to the one flagged end-of-message.</summary>
    bool ReadMessage(out byte type, out bool reset, out byte[] payload)
    {
        var ms = new MemoryStream();
        var header = new byte[8];
        type = 0; reset = false; payload = null;
        for (bool first = true; ; first = false)
        {
            if (!ReadExactly(header, 8)) return false;
            if (first) { type = header[0]; reset = (header[1] & 0x08) != 0; }
            int len = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - 8;
            var body = new byte[len];
            if (!ReadExactly(body, len)) return false;
            ms.Write(body);
            if ((header[1] & 0x01) != 0) break;
        }
        payload = ms.ToArray();
        return true;
    }

    bool ReadExactly(byte[] buf, int n)
    {
        for (int got = 0, r; got < n; got += r)
            if ((r = net.Read(buf, got, n - got)) == 0) return false;
        return true;
    }

    // ------------------------------------------------------------------ pre-login and login

    void PreLogin(TdsWriter w)
    {
        // options: VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID, MARS; then their data
        var opts = new (byte token, byte[] data)[]
        {
            (0x00, new byte[] { 11, 0, 0x08, 0x34, 0, 0 }),
            (0x01, new byte[] { 2 }),
            (0x02, new byte[] { 0 }),
            (0x03, Array.Empty<byte>()),
            (0x04, new byte[] { 0 }),
        };
        int offset = opts.Length * 5 + 1;
        foreach (var (token, data) in opts)
        {
            w.Byte(token); w.Byte(offset >> 8); w.Byte(offset & 0xFF); w.Byte(0); w.Byte(data.Length);
            offset += data.Length;
        }
        w.Byte(0xFF);
        foreach (var (_, data) in opts) w.Bytes(data);
    }

    int requestedPacketSize = 4096;

    void Login(byte[] p, TdsWriter w)
    {
        string Field(int at) => Encoding.Unicode.GetString(p, BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(at)), BinaryPrimitives.ReadUInt16LittleEndian(p.AsSpan(at + 2)) * 2);
        requestedPacketSize = Math.Clamp(BinaryPrimitives.ReadInt32LittleEndian(p.AsSpan(8)), 512, 32767);
        string database = Field(68);
        if (database == "") database = "master";
        try
        {
            db = Program.Open(dbPath);
            h = db.Handle;
            lock (sessions) sessions.Add(this);
        }
        catch (Exception e)
        {
            w.Error(4060, $"Cannot open database \"{database}\" requested by the login: {e.Message}", 11);
            w.Done(0xFD, 0x02, 0, 0);
            db = null;
            return;
        }
        w.EnvChange(1, database, "master");
        w.EnvChangeBytes(7, Tds.Collation, Array.Empty<byte>());
        w.EnvChange(2, "us_english", "");
        w.LoginAck("Microsoft SQL Server", 11, 0, 2100);
        w.EnvChange(4, requestedPacketSize.ToString(), "4096");
        w.Done(0xFD, 0, 0, 0);
    }

    /// <summary>A pooled connection taken again: undo what the last user left open.</summary>
    void Reset()
    {
        fmtOnly = false;
        if (h != null && raw.sqlite3_get_autocommit(h) == 0) { raw.sqlite3_exec(h, "ROLLBACK"); Relend(); }
    }

    // ------------------------------------------------------------------ requests

    static string SqlText(byte[] payload)
    {
        var r = new TdsReader(payload);
        r.SkipAllHeaders();
        return Encoding.Unicode.GetString(payload, r.Pos, payload.Length - r.Pos);
    }

    void Rpc(byte[] payload, TdsWriter w)
    {
        var r = new TdsReader(payload);
        r.SkipAllHeaders();
        while (!r.End)
        {
            int nameLen = r.UShort();
            string proc = nameLen == 0xFFFF ? (r.UShort() == 10 ? "sp_executesql" : "#proc") : r.UString(nameLen);
            r.UShort();                                              // option flags
            var args = new List<(string name, object value)>();
            string error = null;
            try
            {
                while (!r.End && r.Peek() != 0xFF && r.Peek() != 0x80)
                {
                    string name = r.BVarChar();
                    r.Byte();                                        // status flags
                    args.Add((name, r.TypedValue()));
                }
            }
            catch (Exception e) { error = e.Message; r.Pos = payload.Length; }
            if (!r.End) r.Byte();                                    // separator of batched RPCs
            bool ok;
            if (error != null) ok = Fail(w, 0xFF, error);
            else if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) && args.Count > 0)
            {
                var pars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (int i = 2; i < args.Count; i++) pars[args[i].name.StartsWith('@') ? args[i].name : "@" + args[i].name] = args[i].value;
                ok = Execute(args[0].value as string ?? "", pars, 0xFF, w);
            }
            else ok = Fail(w, 0xFF, $"Could not find stored procedure '{proc}'.", 2812);
            w.ReturnStatus(ok ? 0 : -6);
            w.Done(0xFE, ok ? 0x01 : 0x03, 0, 0);
        }
    }

    void TransactionManager(byte[] payload, TdsWriter w)
    {
        var r = new TdsReader(payload);
        r.SkipAllHeaders();
        int request = r.UShort();
        byte[] id = BitConverter.GetBytes(transaction), none = Array.Empty<byte>();
        bool open = raw.sqlite3_get_autocommit(h) == 0;
        try
        {
            switch (request)
            {
                case 5:                                              // TM_BEGIN_XACT
                    Exec("BEGIN");                                   // deferred: the write lock is taken at the first write
                    wrote = false;
                    transaction = Interlocked.Increment(ref lastTransaction);
                    w.EnvChangeBytes(8, BitConverter.GetBytes(transaction), none);
                    break;
                case 7:                                              // TM_COMMIT_XACT
                    if (open) Exec("COMMIT");
                    lent.Clear();
                    w.EnvChangeBytes(9, none, id);
                    break;
                case 8:                                              // TM_ROLLBACK_XACT [to a save point]
                    string name = r.BVarChar();
                    if (name != "") { Exec($"ROLLBACK TO \"{name}\""); break; }
                    if (open) { Exec("ROLLBACK"); Relend(); }
                    w.EnvChangeBytes(10, none, id);
                    break;
                case 9:                                              // TM_SAVE_XACT
                    Exec($"SAVEPOINT \"{r.BVarChar()}\"");
                    wrote = true;
                    break;
                default:
                    Fail(w, 0xFD, $"Transaction request {request} is not supported by the SQL Server stand-in.");
                    return;
            }
            w.Done(0xFD, 0, 0, 0);
        }
        catch (Exception e) { Fail(w, 0xFD, e.Message); }
    }

    void Exec(string sql)
    {
        if (raw.sqlite3_exec(h, sql) != raw.SQLITE_OK) throw new InvalidOperationException(raw.sqlite3_errmsg(h).utf8_to_string());
    }

    bool Fail(TdsWriter w, int doneToken, string message, int number = 50000)
    {
        w.Error(number, message);
        w.Done(doneToken, 0x03, 0, 0);
        return false;
    }

    // ------------------------------------------------------------------ statements

    static readonly Regex FmtOnly = new(@"^\s*SET\s+FMTONLY\s+(ON|OFF)\s*;?\s*$", RegexOptions.IgnoreCase);
    static readonly Regex FmtOnlyPrefix = new(@"^\s*SET\s+FMTONLY\s+ON\b", RegexOptions.IgnoreCase);

    /// <summary>Runs each statement of the text in turn; a result set per statement with columns,
    /// a DONE with the rows affected per INSERT/UPDATE/DELETE. Stops at the first error.</summary>
    bool Execute(string sql, Dictionary<string, object> pars, int doneToken, TdsWriter w)
    {
        var m = FmtOnly.Match(sql);
        if (m.Success) { fmtOnly = m.Groups[1].Value.Equals("ON", StringComparison.OrdinalIgnoreCase); w.Done(doneToken, 0x01, 0, 0); return true; }
        bool schemaOnly = fmtOnly || FmtOnlyPrefix.IsMatch(sql);    // SqlClient's CommandBehavior.SchemaOnly
        string rest;
        try { rest = TSql.Rewrite(sql); }
        catch (Exception e) { return Fail(w, doneToken, e.Message); }
        while (!string.IsNullOrWhiteSpace(rest))
        {
            if (raw.sqlite3_prepare_v2(h, rest, out sqlite3_stmt stmt, out string tail) != raw.SQLITE_OK)
                return Fail(w, doneToken, Error(), Number());
            using (stmt)
            {
                if (!stmt.IsInvalid && !Statement(stmt, pars, schemaOnly, doneToken, w)) return false;
            }
            if (tail == rest) break;
            rest = tail;
        }
        return true;
    }

    bool Statement(sqlite3_stmt stmt, Dictionary<string, object> pars, bool schemaOnly, int doneToken, TdsWriter w)
    {
        // READ COMMITTED, as SQL Server's default: until a transaction writes, each statement starts
        // it on the latest committed data (a new read snapshot), so a write of another connection
        // in the meantime is seen, and the first write takes the lock afresh (waiting for it)
        // instead of failing on a stale snapshot. Once it has written, nobody else can commit.
        if (raw.sqlite3_get_autocommit(h) != 0) { wrote = false; lent.Clear(); }
        else if (!wrote) { Exec("COMMIT"); Exec("BEGIN"); }
        if (BindAll(stmt, pars) is string missing) return Fail(w, doneToken, $"Must declare the scalar variable \"{missing}\".", 137);
        int ncol = raw.sqlite3_column_count(stmt);
        int rc;
        if (ncol == 0)
        {
            if (!schemaOnly && raw.sqlite3_get_autocommit(h) != 0 && raw.sqlite3_stmt_readonly(stmt) == 0 && Holder() is Session holder)
            {
                // another session's open transaction holds SQLite's write lock: don't wait for it
                raw.sqlite3_busy_timeout(h, 0);
                rc = raw.sqlite3_step(stmt);
                raw.sqlite3_busy_timeout(h, 5000);
                if ((rc & 0xFF) == raw.SQLITE_BUSY)
                {
                    raw.sqlite3_reset(stmt);
                    if (holder.Lend(raw.sqlite3_sql(stmt).utf8_to_string(), pars, w, doneToken) is bool done) return done;
                    rc = raw.sqlite3_step(stmt);
                }
                if (rc != raw.SQLITE_DONE && rc != raw.SQLITE_ROW) return Fail(w, doneToken, Error(), Number());
            }
            else if (!schemaOnly && (rc = raw.sqlite3_step(stmt)) != raw.SQLITE_DONE && rc != raw.SQLITE_ROW) return Fail(w, doneToken, Error(), Number());
            if (!schemaOnly && raw.sqlite3_stmt_readonly(stmt) == 0) wrote = true;
            string text = raw.sqlite3_sql(stmt).utf8_to_string();
            string verb = text.TrimStart().Split(' ', '\t', '\r', '\n')[0].ToUpperInvariant();
            if (verb is "CREATE" or "ALTER" && !schemaOnly && TSql.TableOf(text) is string table) TSql.ConvertOnWrite(h, table);
            int curCmd = verb switch { "INSERT" => 0xC3, "UPDATE" => 0xC5, "DELETE" => 0xC4, _ => 0 };
            if (curCmd != 0 && !schemaOnly) w.Done(doneToken, 0x11, curCmd, raw.sqlite3_changes(h));
            else w.Done(doneToken, 0x01, 0, 0);
            return true;
        }
        var rows = new List<object[]>();
        if (!schemaOnly)
        {
            while ((rc = raw.sqlite3_step(stmt)) == raw.SQLITE_ROW)
            {
                var row = new object[ncol];
                for (int i = 0; i < ncol; i++)
                    row[i] = raw.sqlite3_column_type(stmt, i) switch
                    {
                        raw.SQLITE_INTEGER => raw.sqlite3_column_int64(stmt, i),
                        raw.SQLITE_FLOAT => raw.sqlite3_column_double(stmt, i),
                        raw.SQLITE_TEXT => raw.sqlite3_column_text(stmt, i).utf8_to_string(),
                        raw.SQLITE_BLOB => raw.sqlite3_column_blob(stmt, i).ToArray(),
                        _ => null
                    };
                rows.Add(row);
            }
            if (rc != raw.SQLITE_DONE) return Fail(w, doneToken, Error(), Number());
            if (raw.sqlite3_stmt_readonly(stmt) == 0) wrote = true;
        }
        var cols = new Column[ncol];
        try
        {
            for (int i = 0; i < ncol; i++)
            {
                cols[i] = Tds.FromDeclared(raw.sqlite3_column_decltype(stmt, i).utf8_to_string()) ?? Tds.Infer(rows, i);
                cols[i].Name = raw.sqlite3_column_name(stmt, i).utf8_to_string() ?? "";
            }
            foreach (var row in rows)
                for (int i = 0; i < ncol; i++) row[i] = Tds.ToColumn(cols[i], row[i]);
        }
        catch (Exception e) { return Fail(w, doneToken, e.Message, 8114); }
        w.ColMetadata(cols);
        foreach (var row in rows) w.Row(cols, row);
        w.Done(doneToken, 0x11, 0xC1, rows.Count);
        return true;
    }

    /// <summary>Binds the statement's parameters; the name of one not given, else null.</summary>
    static string BindAll(sqlite3_stmt stmt, Dictionary<string, object> pars)
    {
        for (int i = 1; i <= raw.sqlite3_bind_parameter_count(stmt); i++)
        {
            string name = raw.sqlite3_bind_parameter_name(stmt, i).utf8_to_string();
            if (name == null || pars == null || !pars.TryGetValue(name, out object v)) return name ?? "?";
            Bind(stmt, i, v);
        }
        return null;
    }

    // ------------------------------------------------------------------ a write beside another's open transaction

    // SQL Server locks rows: a write outside any transaction goes through while another connection's
    // transaction holds rows it wrote (GratuitySlab_UAE's save inserts so beside its own transaction's
    // delete, SalaryPayment's approval logs so). SQLite has one writer at a time: such a write that finds
    // the lock taken by another session's transaction is run inside that transaction, and run again on
    // its own when that transaction is rolled back, so it stays either way as on SQL Server.

    /// <summary>Another session whose open transaction has written, so holds SQLite's write lock.</summary>
    Session Holder()
    {
        lock (sessions) return sessions.Find(s => s != this && s.wrote && raw.sqlite3_get_autocommit(s.h) == 0);
    }

    /// <summary>Runs another session's write in this session's open transaction and answers it to that
    /// session; null when this session no longer holds the lock.</summary>
    bool? Lend(string sql, Dictionary<string, object> pars, TdsWriter w, int doneToken)
    {
        lock (gate)
        {
            if (!wrote || raw.sqlite3_get_autocommit(h) != 0) return null;
            raw.sqlite3_prepare_v2(h, sql, out sqlite3_stmt stmt);
            using (stmt)
            {
                BindAll(stmt, pars);
                int rc = raw.sqlite3_step(stmt);
                if (rc != raw.SQLITE_DONE && rc != raw.SQLITE_ROW) return Fail(w, doneToken, Error(), Number());
            }
            lent.Add((sql, pars));
            string verb = sql.TrimStart().Split(' ', '\t', '\r', '\n')[0].ToUpperInvariant();
            int curCmd = verb switch { "INSERT" => 0xC3, "UPDATE" => 0xC5, "DELETE" => 0xC4, _ => 0 };
            if (curCmd != 0) w.Done(doneToken, 0x11, curCmd, raw.sqlite3_changes(h));
            else w.Done(doneToken, 0x01, 0, 0);
            return true;
        }
    }

    /// <summary>After this session's transaction is rolled back: the other sessions' writes run in it again.</summary>
    void Relend()
    {
        foreach (var (sql, pars) in lent)
        {
            raw.sqlite3_prepare_v2(h, sql, out sqlite3_stmt stmt);
            using (stmt) { BindAll(stmt, pars); raw.sqlite3_step(stmt); }
        }
        lent.Clear();
    }

    static void Bind(sqlite3_stmt stmt, int i, object v)
    {
        switch (v)
        {
            case null: raw.sqlite3_bind_null(stmt, i); break;
            case long l: raw.sqlite3_bind_int64(stmt, i, l); break;
            case double d: raw.sqlite3_bind_double(stmt, i, d); break;
            case decimal m: raw.sqlite3_bind_double(stmt, i, (double)m); break;
            case byte[] b: raw.sqlite3_bind_blob(stmt, i, b); break;
            case DateTime t: raw.sqlite3_bind_text(stmt, i, TSql.DateText(t)); break;
            case TimeSpan ts: raw.sqlite3_bind_text(stmt, i, ts.ToString(@"hh\:mm\:ss")); break;
            case Guid g: raw.sqlite3_bind_text(stmt, i, g.ToString().ToUpperInvariant()); break;
            default: raw.sqlite3_bind_text(stmt, i, Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)); break;
        }
    }

    string Error() => raw.sqlite3_errmsg(h).utf8_to_string();

    /// <summary>SQL Server's number for the errors code checks for: duplicate key 2627.</summary>
    int Number() => (raw.sqlite3_extended_errcode(h)) switch
    {
        raw.SQLITE_CONSTRAINT_PRIMARYKEY or raw.SQLITE_CONSTRAINT_UNIQUE => 2627,
        raw.SQLITE_CONSTRAINT_NOTNULL => 515,
        raw.SQLITE_CONSTRAINT_FOREIGNKEY => 547,
        raw.SQLITE_CONSTRAINT_TRIGGER => 8114,                   // TSql.ConvertOnWrite refusing text for a numeric column
        int code when (code & 0xFF) == raw.SQLITE_BUSY => 1222,  // lock request time out period exceeded
        _ => 50000
    };
}
