// Stand-in for SQL Server (a host that can't be had here): serves TDS 7.4 on 127.0.0.1:<port> and
// hands the SQL to Engine (SQLite). Usage: dotnet SqlServerStandIn.dll <port> <dataDir>
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

if (args.Length < 2) { Console.Error.WriteLine("usage: SqlServerStandIn <port> <dataDir>"); return 2; }
var dir = Path.GetFullPath(args[1]);
Directory.CreateDirectory(dir);
Engine.Init(dir);
var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
listener.Start();
Console.Error.WriteLine($"SQL Server stand-in on 127.0.0.1:{args[0]}, data in {dir}");
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => { try { new Session(client).Run(); } catch (Exception e) { if (e is not IOException) Console.Error.WriteLine("connection: " + e); } finally { client.Close(); } }) { IsBackground = true }.Start();
}

// Token stream writer (little-endian).
class W
{
    public MemoryStream M = new();
    public W B(int b) { M.WriteByte((byte)b); return this; }
    public W U16(int v) => B(v).B(v >> 8);
    public W I32(long v) => U16((int)(v & 0xFFFF)).U16((int)((v >> 16) & 0xFFFF));
    public W I64(long v) => I32(v).I32(v >> 32);
    public W Bytes(byte[] b) { M.Write(b); return this; }
    public W BStr(string s) => B(s.Length).Bytes(Encoding.Unicode.GetBytes(s));
    public W Tok(int t, Action<W> body) { var w = new W(); body(w); return B(t).U16((int)w.M.Length).Bytes(w.M.ToArray()); }
    public W Done(int tok, int status, int cmd, long count) => B(tok).U16(status).U16(cmd).I64(count);
    public W Env(int type, byte[] nv, byte[] ov) => Tok(0xE3, w => w.B(type).Bytes(nv).Bytes(ov));
}

class Session
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    readonly NetworkStream s;
    Engine eng;
    int packetSize = 4096;
    long tranId;

    public Session(TcpClient c) { s = c.GetStream(); }

    byte[] Read(int n)
    {
        var b = new byte[n];
        for (int o = 0, k; o < n; o += k) if ((k = s.Read(b, o, n - o)) <= 0) return null;
        return b;
    }

    void Send(int type, W w)
    {
        // One write for the whole response, so no packet header reaches the client apart from its data.
        var data = w.M.ToArray();
        var packets = new MemoryStream();
        int off = 0; byte id = 1;
        do
        {
            int n = Math.Min(packetSize - 8, data.Length - off);
            bool last = off + n >= data.Length;
            packets.Write(new byte[] { (byte)type, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, id++, 0 });
            packets.Write(data, off, n);
            off += n;
        } while (off < data.Length);
        s.Write(packets.GetBuffer(), 0, (int)packets.Length);
    }

    static int U16(byte[] p, int o) => p[o] | p[o + 1] << 8;
    static string Str(byte[] p, ref int o, int chars) { var v = Encoding.Unicode.GetString(p, o, chars * 2); o += chars * 2; return v; }

    public void Run()
    {
        try { Serve(); } finally { eng?.Close(); }
    }

    void Serve()
    {
        while (true)
        {
            var ms = new MemoryStream(); int type = 0, status = 0, st;
            do
            {
                var h = Read(8);
                if (h == null) return;
                type = h[0]; st = h[1]; status |= st;
                var body = Read((h[2] << 8 | h[3]) - 8);
                if (body == null) return;
                ms.Write(body);
            } while ((st & 1) == 0);
            var p = ms.ToArray();
            if ((status & 0x18) != 0) eng?.Reset();
            var w = new W();
            switch (type)
            {
                case 0x12: // PRELOGIN: version, encryption not supported, instance ok, no MARS
                    w.Bytes(new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF, 15, 0, 0x07, 0xD0, 0, 0, 2, 0, 0 });
                    break;
                case 0x10: Login(p, w); break;
                case 0x01: Execute(w, false, (outp) => eng.Run(Encoding.Unicode.GetString(p, BitConverter.ToInt32(p, 0), p.Length - BitConverter.ToInt32(p, 0)), new(), outp, false)); break;
                case 0x03: Rpc(p, w); break;
                case 0x0E: Tm(p, w); break;
                // An attention is answered at once with a DONE carrying the attention flag. A
                // request runs to its end before the next packet is read, so nothing is cancelled.
                case 0x06: w.Done(0xFD, 0x20, 0, 0); break;
                // Any other packet type closes the connection after a message on stderr.
                default: Console.Error.WriteLine($"packet type {type} not served"); return;
            }
            Send(4, w);
        }
    }

    void Login(byte[] p, W w)
    {
        // Only the packet size and the database name are read from the login. User name and
        // password are never checked, whereas SQL Server authenticates the login.
        packetSize = Math.Clamp(BitConverter.ToInt32(p, 8), 512, 32767);
        int o = U16(p, 68);
        var db = Str(p, ref o, U16(p, 70));
        if (db == "") db = "master";
        try { eng = new Engine(db); }
        catch (Exception e)
        {
            Console.Error.WriteLine($"[{db}] {e}");
            Error(w, new SqlErr(4060, $"Cannot open database \"{db}\" requested by the login. {e.Message}"));
            w.Done(0xFD, 2, 0, 0);
            return;
        }
        byte[] BV(string v) { var w2 = new W(); w2.BStr(v); return w2.M.ToArray(); }
        // The old database name is always reported as master.
        w.Env(1, BV(db), BV("master"));
        w.Env(7, new byte[] { 5 }.Concat(Collation).ToArray(), new byte[] { 0 });
        w.Env(4, BV(packetSize.ToString()), BV("4096"));
        w.Tok(0xAD, t => t.B(1).Bytes(new byte[] { 0x74, 0, 0, 4 }).BStr("Microsoft SQL Server").Bytes(new byte[] { 15, 0, 0x07, 0xD0 }));
        w.Done(0xFD, 0, 0, 0);
    }

    // Runs the engine, writes its results; on error an ERROR token and a DONE with the error flag.
    void Execute(W w, bool rpc, Action<List<Res>> run)
    {
        var outp = new List<Res>(); Exception err = null;
        try { run(outp); } catch (Exception e) { err = e; }
        foreach (var r in outp)
        {
            if (r.ProcEnd) { w.B(0x79).I32(0).Done(0xFE, 1, 0xE0, 0); continue; }
            if (r.Rows != null) Rows(w, r);
            w.Done(r.InProc ? 0xFF : 0xFD, 1 | (r.Count >= 0 ? 0x10 : 0), r.Cmd, Math.Max(r.Count, 0));
        }
        if (err != null) Error(w, err as SqlErr ?? Map(err));
        // The return status is always 0 and no RETURNVALUE tokens are written. Output parameter
        // values and a procedure's own return code therefore never reach the client, unlike SQL
        // Server.
        if (rpc && err == null) w.B(0x79).I32(0);
        w.Done(rpc ? 0xFE : 0xFD, err != null ? 2 : 0, 0, 0);
    }

    static SqlErr Map(Exception e)
    {
        var m = e.Message;
        // Only a few SQLite messages get a SQL Server error number. Every other failure is sent as
        // 50000 with the SQLite text.
        int n = m.Contains("no such table") ? 208 : m.Contains("no such column") ? 207 : m.Contains("UNIQUE constraint") ? 2627
            : m.Contains("NOT NULL constraint") ? 515 : m.Contains("syntax error") || m.Contains("incomplete input") ? 102 : 50000;
        return new SqlErr(n, m);
    }

    static void Error(W w, SqlErr e) => w.Tok(0xAA, t => t.I32(e.Num).B(1).B(16).U16(e.Message.Length).Bytes(Encoding.Unicode.GetBytes(e.Message)).BStr("").BStr("").I32(1));

    static void Rows(W w, Res r)
    {
        w.B(0x81).U16(r.Names.Length);
        for (int i = 0; i < r.Names.Length; i++)
        {
            w.I32(0).U16(1);
            var (k, pr, sc) = r.Kinds[i];
            switch (k)
            {
                case 'I': w.B(0x26).B(4); break;
                case 'L': w.B(0x26).B(8); break;
                case 'B': w.B(0x68).B(1); break;
                case 'F': w.B(0x6D).B(8); break;
                case 'T': w.B(0x6F).B(8); break;
                case 'D': w.B(0x6A).B(17).B(pr).B(sc); break;
                default: w.B(0xE7).U16(0xFFFF).Bytes(Collation); break;
            }
            w.BStr(r.Names[i]);
        }
        foreach (var row in r.Rows)
        {
            w.B(0xD1);
            for (int i = 0; i < row.Length; i++)
            {
                var (k, pr, sc) = r.Kinds[i];
                var v = row[i] is DBNull ? null : row[i];
                try { v = v == null ? null : Cv(k, sc, v); } catch (Exception) { v = null; }
                if (k == 'S')
                {
                    if (v == null) { w.I64(-1); continue; }
                    var b = Encoding.Unicode.GetBytes((string)v);
                    w.I64(b.Length);
                    if (b.Length > 0) w.I32(b.Length).Bytes(b);
                    w.I32(0);
                    continue;
                }
                if (v == null) { w.B(0); continue; }
                switch (v)
                {
                    case int x: w.B(4).I32(x); break;
                    case long x: w.B(8).I64(x); break;
                    case bool x: w.B(1).B(x ? 1 : 0); break;
                    case double x: w.B(8).Bytes(BitConverter.GetBytes(x)); break;
                    case DateTime d: w.B(8).I32((d.Date - new DateTime(1900, 1, 1)).Days).I32((long)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3)); break;
                    case decimal m:
                        var mag = new BigInteger(Math.Abs(m) * (decimal)Math.Pow(10, sc)).ToByteArray();
                        w.B(17).B(m < 0 ? 0 : 1).Bytes(mag.Concat(new byte[16]).Take(16).ToArray());
                        break;
                }
            }
        }
    }

    static object Cv(char k, byte sc, object v) => k switch
    {
        'I' => Convert.ToInt32(v),
        'L' => Convert.ToInt64(v),
        'B' => Convert.ToInt64(v) != 0,
        'F' => Convert.ToDouble(v),
        'T' => v is string s ? Engine.ParseDate(s) : null,
        'D' => Math.Round(Convert.ToDecimal(v, System.Globalization.CultureInfo.InvariantCulture), sc, MidpointRounding.AwayFromZero),
        _ => v is double d ? d.ToString(System.Globalization.CultureInfo.InvariantCulture) : v.ToString()
    };

    void Rpc(byte[] p, W w)
    {
        int o = BitConverter.ToInt32(p, 0);
        int nl = U16(p, o); o += 2;
        string name;
        // Of the numbered system procedures, only id 10 is given its name, sp_executesql. Any
        // other id becomes a name made of # and the number, and it is looked up like a stored
        // procedure of that name.
        if (nl == 0xFFFF) { name = U16(p, o) == 10 ? "sp_executesql" : "#" + U16(p, o); o += 2; }
        else name = Str(p, ref o, nl);
        o += 2;
        var ps = new List<(string N, int St, object V)>();
        Execute(w, true, outp =>
        {
            while (o < p.Length && p[o] != 0x80 && p[o] != 0xFF)
            {
                var pn = Str(p, ref o, p[o++]);
                int st = p[o++];
                ps.Add((pn, st, Value(p, ref o)));
            }
            if (name.EndsWith("sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                var miss = ps.Skip(2).FirstOrDefault(x => (x.St & 2) != 0);
                if (miss.N != null) throw new SqlErr(8178, $"The parameterized query '({ps[1].V})' expects the parameter '{miss.N}', which was not supplied.");
                eng.Run((string)ps[0].V, ps.Skip(2).ToDictionary(x => x.N, x => Engine.Bind(x.V)), outp, true);
            }
            else if (ps.Any(x => x.N != ""))
                eng.RunProc(name, null, ps.Where(x => (x.St & 2) == 0).ToDictionary(x => x.N, x => Engine.Bind(x.V), StringComparer.OrdinalIgnoreCase), outp);
            else eng.RunProc(name, ps.Select(x => Engine.Bind(x.V)).ToList(), null, outp);
        });
    }

    // One RPC parameter's TYPE_INFO and value.
    static object Value(byte[] p, ref int o)
    {
        int t = p[o++];
        int fixedLen = t switch { 0x1F => 0, 0x30 or 0x32 => 1, 0x34 => 2, 0x38 or 0x3A or 0x3B or 0x7A => 4, 0x3D or 0x3E or 0x3C or 0x7F => 8, _ => -1 };
        int len, prec = 0, scale = 0;
        if (fixedLen >= 0) len = fixedLen;
        else if (t is 0x26 or 0x68 or 0x6D or 0x6F or 0x6E or 0x24) { o++; len = p[o++]; }
        else if (t is 0x6A or 0x6C or 0x37 or 0x3F) { o++; prec = p[o++]; scale = p[o++]; len = p[o++]; }
        else if (t == 0x28) len = p[o++];
        else if (t is 0x2A or 0x2B) { scale = p[o++]; len = p[o++]; }
        else if (t is 0xE7 or 0xEF or 0xA7 or 0xAF or 0xA5 or 0xAD)
        {
            int max = U16(p, o); o += 2;
            if (t is 0xE7 or 0xEF or 0xA7 or 0xAF) o += 5;
            byte[] data;
            if (max == 0xFFFF)
            {
                if (BitConverter.ToInt64(p, o) == -1) { o += 8; return null; }
                o += 8; var ms = new MemoryStream();
                for (int n; (n = BitConverter.ToInt32(p, o)) != 0; o += n) { o += 4; ms.Write(p, o, n); }
                o += 4; data = ms.ToArray();
            }
            else
            {
                int n = U16(p, o); o += 2;
                if (n == 0xFFFF) return null;
                data = p.AsSpan(o, n).ToArray(); o += n;
            }
            return t is 0xE7 or 0xEF ? Encoding.Unicode.GetString(data) : t is 0xA7 or 0xAF ? Encoding.Latin1.GetString(data) : data;
        }
        else if (t is 0x63 or 0x23 or 0x22)
        {
            o += 4; if (t != 0x22) o += 5;
            int n = BitConverter.ToInt32(p, o); o += 4;
            if (n < 0) return null;
            var v = t == 0x63 ? Encoding.Unicode.GetString(p, o, n) : Encoding.Latin1.GetString(p, o, n); o += n;
            return v;
        }
        else throw new SqlErr(8016, $"The incoming RPC has a parameter of type 0x{t:X2} that the stand-in does not read.");
        if (len == 0 && fixedLen != 0) return null;
        var b = p.AsSpan(o, len).ToArray(); o += len;
        if (t == 0x1F) return null;
        switch (t)
        {
            case 0x24: return new Guid(b).ToString().ToUpperInvariant();
            case 0x6D or 0x3B or 0x3E: return len == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
            case 0x3A: return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2));
            case 0x6F or 0x3D:
                if (len == 4) goto case 0x3A;
                return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) / 0.3));
            case 0x28: return new DateTime(1, 1, 1).AddDays(b[0] | b[1] << 8 | b[2] << 16);
            case 0x2A or 0x2B:
                int tl = t == 0x2A ? len - 3 : len - 5;
                long units = 0; for (int i = tl - 1; i >= 0; i--) units = units << 8 | b[i];
                return new DateTime(1, 1, 1).AddDays(b[tl] | b[tl + 1] << 8 | b[tl + 2] << 16).AddTicks(units * (long)Math.Pow(10, 7 - scale));
            case 0x6A or 0x6C or 0x37 or 0x3F:
                var m = (decimal)new BigInteger(b.AsSpan(1), isUnsigned: true) / (decimal)Math.Pow(10, scale);
                return b[0] == 1 ? m : -m;
            case 0x6E or 0x3C or 0x7A:
                return (len == 4 ? BitConverter.ToInt32(b) : (long)BitConverter.ToInt32(b) << 32 | BitConverter.ToUInt32(b, 4)) / 10000m;
            case 0x68 or 0x32: return b[0] != 0;
            default: // int types
                return len switch { 1 => (long)b[0], 2 => (long)BitConverter.ToInt16(b), 4 => (long)BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) };
        }
    }

    // Transaction manager request: begin 5, commit 7, rollback 8 → SQLite transaction on this connection.
    void Tm(byte[] p, W w)
    {
        // Requests other than begin, commit and rollback get a bare DONE and change nothing, and
        // any isolation level in the request is ignored. BEGIN IMMEDIATE takes SQLite's write lock
        // on the whole database file rather than SQL Server's row-level locks.
        int req = U16(p, BitConverter.ToInt32(p, 0));
        var desc = new byte[] { 8 }.Concat(BitConverter.GetBytes(req == 5 ? ++tranId : tranId)).ToArray();
        try
        {
            if (req == 5) { eng.Sql("BEGIN IMMEDIATE"); w.Env(8, desc, new byte[] { 0 }); }
            else if (req == 7) { eng.Sql("COMMIT"); w.Env(9, new byte[] { 0 }, desc); }
            else if (req == 8) { try { eng.Sql("ROLLBACK"); } catch { } w.Env(10, new byte[] { 0 }, desc); }
            w.Done(0xFD, 0, 0, 0);
        }
        catch (Exception e) { Console.Error.WriteLine($"transaction: {e.Message}"); Error(w, Map(e)); w.Done(0xFD, 2, 0, 0); }
    }
}
