// Stand-in for SQL Server (a host that can't be had here): runs the program's T-SQL on SQLite,
// one file per database name, made on first use from the scripts beside the program.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

class SqlErr : Exception { public int Num; public SqlErr(int n, string m) : base(m) { Num = n; } }

// One statement's outcome: a result set (Names/Rows), a row count (Count, -1 = none) or a procedure's end.
class Res { public string[] Names; public (char K, byte P, byte S)[] Kinds; public List<object[]> Rows; public long Count = -1; public int Cmd; public bool InProc, ProcEnd; }

record struct Tok(char K, string T);

class Engine
{
    public const string DF = "yyyy-MM-dd HH:mm:ss";
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static string dataDir;
    static readonly object createLock = new();
    public static void Init(string d) => dataDir = d;

    SqliteConnection C;
    bool nocount;
    string db;

    /// <summary>
    /// An unknown database is created here as a new SQLite file filled from the scripts, whereas
    /// SQL Server refuses a login to a database that does not exist. Every character other than a
    /// word character, dot or hyphen becomes an underscore, so "a b" and "a_b" share the file
    /// a_b.db.
    /// </summary>
    public Engine(string name)
    {
        db = name;
        var file = Path.Combine(dataDir, Regex.Replace(name, @"[^\w.-]", "_") + ".db");
        lock (createLock) if (!File.Exists(file)) Create(file);
        C = Open(file);
    }

    static SqliteConnection Open(string file)
    {
        var c = new SqliteConnection($"Data Source={file};Pooling=False;Default Timeout=60");
        c.Open();
        // getdate() gives text in local time to the whole second, and newid() gives an upper-case
        // GUID string. SQL Server returns a datetime with milliseconds and a uniqueidentifier.
        c.CreateFunction("getdate", () => DateTime.Now.ToString(DF));
        c.CreateFunction("newid", () => Guid.NewGuid().ToString().ToUpperInvariant());
        return c;
    }

    void Create(string file)
    {
        var tmp = file + ".tmp";
        File.Delete(tmp);
        using (C = Open(tmp))
        {
            Sql("PRAGMA journal_mode=WAL");
            Sql("CREATE TABLE __proc(name TEXT PRIMARY KEY COLLATE NOCASE, params TEXT, body TEXT)");
            Sql("BEGIN");
            var scripts = db.Equals("UFTSystem", StringComparison.OrdinalIgnoreCase) ? new[] { "UFTSystem.sql" } : new[] { "company.sql", "ReadExcel.CSharp.sql" };
            foreach (var s in scripts)
            {
                var path = Path.Combine(AppContext.BaseDirectory, "scripts", s);
                if (!File.Exists(path)) { Console.Error.WriteLine($"[{db}] script missing: {path}"); continue; }
                foreach (var batch in Regex.Split(File.ReadAllText(path), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                    Run(batch, new(), new(), false, s);
            }
            Sql("COMMIT");
        }
        File.Move(tmp, file);
    }

    public void Sql(string s) { using var c = C.CreateCommand(); c.CommandText = s; c.ExecuteNonQuery(); }

    public void Close() => C?.Dispose();

    public void Reset() { try { Sql("ROLLBACK"); } catch { } nocount = false; }

    // Runs a batch: a CREATE PROCEDURE batch is stored, anything else is split on ; and run statement by statement.
    public void Run(string sql, Dictionary<string, object> prm, List<Res> outp, bool inProc, string script = null)
    {
        var toks = Lex(sql);
        var w = toks.Where(t => t.K != ' ' && t.K != 'c').Take(4).Select(t => t.T.ToUpperInvariant()).ToList();
        if (w.Count > 1 && (w[0] == "CREATE" || w[0] == "ALTER") && (w[1].StartsWith("PROC") || w.Count > 3 && w[1] == "OR" && w[3].StartsWith("PROC")))
        {
            try { CreateProc(toks); }
            catch (Exception e) { Console.Error.WriteLine($"[{db}] {script}: {e.Message}\n  in: {sql.Trim()}"); if (script == null) throw; }
            return;
        }
        var st = new List<Tok>();
        foreach (var t in toks.Append(new Tok('o', ";")))
        {
            if (t.T != ";") { st.Add(t); continue; }
            if (st.Any(x => x.K != ' ' && x.K != 'c'))
                try { Stmt(st, prm, outp, inProc); }
                catch (Exception) when (script != null) { }
            st = new();
        }
    }

    void Stmt(List<Tok> st, Dictionary<string, object> prm, List<Res> outp, bool inProc)
    {
        var t = st.Where(x => x.K != ' ' && x.K != 'c').ToList();
        var first = t[0].T.ToUpperInvariant();
        // Only SET NOCOUNT has any effect. Every other SET statement is accepted and ignored,
        // whereas SQL Server applies it.
        if (first == "SET") { if (t.Count > 2 && t[1].T.ToUpperInvariant() == "NOCOUNT") nocount = t[2].T.ToUpperInvariant() == "ON"; return; }
        string sql = null;
        try
        {
            if (first == "EXEC" || first == "EXECUTE") { Call(t, prm, outp, inProc); return; }
            sql = Translate(st);
            using var cmd = C.CreateCommand();
            cmd.CommandText = sql;
            foreach (var kv in prm) cmd.Parameters.AddWithValue(kv.Key, kv.Value ?? DBNull.Value);
            if (first == "SELECT" || first == "WITH" || first == "(")
            {
                using var r = cmd.ExecuteReader();
                var res = new Res { Names = new string[r.FieldCount], Kinds = new (char, byte, byte)[r.FieldCount], Rows = new(), Cmd = 0xC1, InProc = inProc };
                var schema = r.GetSchemaTable();
                while (r.Read()) { var row = new object[r.FieldCount]; r.GetValues(row); res.Rows.Add(row); }
                for (int i = 0; i < r.FieldCount; i++)
                {
                    res.Names[i] = r.GetName(i);
                    var tab = schema.Rows[i]["BaseTableName"] as string; var col = schema.Rows[i]["BaseColumnName"] as string;
                    res.Kinds[i] = string.IsNullOrEmpty(col) ? Infer(res.Rows, i) : Kind(DeclType(tab, col));
                }
                if (!nocount) res.Count = res.Rows.Count;
                outp.Add(res);
            }
            else
            {
                int n = cmd.ExecuteNonQuery();
                int code = first switch { "INSERT" => 0xC3, "DELETE" => 0xC4, "UPDATE" => 0xC5, _ => 0 };
                outp.Add(new Res { Count = code == 0 || nocount ? -1 : n, Cmd = code, InProc = inProc });
            }
        }
        catch (Exception e)
        {
            Console.Error.WriteLine($"[{db}] {e.Message}\n  in: {string.Concat(st.Select(x => x.T)).Trim()}" + (sql != null ? $"\n  as: {sql.Trim()}" : ""));
            throw;
        }
    }

    string DeclType(string tab, string col)
    {
        using var c = C.CreateCommand();
        c.CommandText = $"SELECT type FROM pragma_table_info('{tab.Replace("'", "''")}') WHERE name = @c COLLATE NOCASE";
        c.Parameters.AddWithValue("@c", col);
        return c.ExecuteScalar() as string ?? "";
    }

    // TDS kind of a declared column type: I int, L bigint, B bit, F float, T datetime, D decimal(P,S), S nvarchar.
    static (char, byte, byte) Kind(string d)
    {
        // Result columns are described only as int, bigint, bit, float, datetime, decimal or
        // nvarchar. Any other declared type, binary included, reaches the client as nvarchar,
        // unlike SQL Server, which keeps the column's own type.
        d = d.ToLowerInvariant();
        if (d.Contains("dec") || d.Contains("numeric") || d.Contains("money"))
        {
            var m = Regex.Match(d, @"\((\d+)\s*(?:,\s*(\d+))?\)");
            return ('D', m.Success ? byte.Parse(m.Groups[1].Value) : (byte)18, m.Groups[2].Success ? byte.Parse(m.Groups[2].Value) : (byte)(d.Contains("money") ? 4 : 0));
        }
        if (d.Contains("date")) return ('T', 0, 0);
        if (d.Contains("bigint")) return ('L', 0, 0);
        if (d.Contains("int")) return ('I', 0, 0);
        if (d == "bit") return ('B', 0, 0);
        if (d.Contains("float") || d.Contains("real") || d.Contains("doub")) return ('F', 0, 0);
        return ('S', 0, 0);
    }

    // TDS kind of an expression column, from its values.
    static (char, byte, byte) Infer(List<object[]> rows, int i)
    {
        bool str = false, num = false, dbl = false, big = false, dt = true; int sc = 0;
        foreach (var row in rows)
        {
            var v = row[i];
            if (v is string s) { str = true; dt &= Regex.IsMatch(s, @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$"); }
            else if (v is double d)
            {
                num = dbl = true;
                if (Math.Abs(d) > 1e20) return ('F', 0, 0);
                var t = Math.Round((decimal)d, 8).ToString(Inv);
                int k = t.IndexOf('.');
                if (k >= 0) sc = Math.Max(sc, t.TrimEnd('0').Length - k - 1);
            }
            else if (v is long l) { num = true; big |= l > int.MaxValue || l < int.MinValue; }
            else if (v is byte[]) str = true;
        }
        if (str) return (dt && !num ? 'T' : 'S', 0, 0);
        if (dbl) return ('D', 38, (byte)sc);
        return (num && big ? 'L' : 'I', 0, 0);
    }

    static readonly Regex LexRx = new(@"(--[^\n]*|/\*[\s\S]*?\*/)|(N?'(?:[^']|'')*')|(\[(?:[^\]]|\]\])*\])|(""[^""]*"")|(@@?\w+)|([\p{L}_#][\w$#]*)|(\d+(?:\.\d+)?(?:[eE][-+]?\d+)?|\.\d+)|(\s+)|(<>|!=|<=|>=|\|\||.)", RegexOptions.Compiled);

    static List<Tok> Lex(string s) => LexRx.Matches(s).Select(m => new Tok("csbqpwn o"[Enumerable.Range(1, 9).First(i => m.Groups[i].Success) - 1], m.Value)).ToList();

    static string Unq(string s) => s.Substring(s.IndexOf('\'') + 1, s.Length - s.IndexOf('\'') - 2).Replace("''", "'");

    static int Near(List<Tok> st, int j, int dir) { for (j += dir; j >= 0 && j < st.Count; j += dir) if (st[j].K != ' ' && st[j].K != 'c') return j; return -1; }

    static int Match(List<Tok> st, int j, int dir)
    {
        for (int depth = 0; j >= 0 && j < st.Count; j += dir)
        {
            if (st[j].T == "(") depth += dir;
            else if (st[j].T == ")") depth -= dir;
            if (depth == 0) return j;
        }
        return -1;
    }

    // Is the operand at j (looking in direction dir from a +) a string: a literal, CAST(.. AS nvarchar..) or STRING_AGG(..)?
    static bool IsStr(List<Tok> st, int j, int dir)
    {
        if (j < 0) return false;
        if (st[j].K == 's') return true;
        int fn, open, close;
        if (dir < 0 && st[j].T == ")") { close = j; open = Match(st, j, -1); fn = Near(st, open, -1); }
        else if (dir > 0 && st[j].K == 'w') { fn = j; open = Near(st, j, 1); if (open < 0 || st[open].T != "(") return false; close = Match(st, open, 1); }
        else return false;
        if (fn < 0 || open < 0 || close < 0) return false;
        var name = st[fn].T.ToUpperInvariant();
        if (name == "STRING_AGG") return true;
        if (name != "CAST") return false;
        for (int k = open; k < close; k++)
            if (st[k].T.Equals("AS", StringComparison.OrdinalIgnoreCase) && Near(st, k, 1) is int ty and >= 0)
                return Regex.IsMatch(st[ty].T, @"^n?(var)?char$|^n?text$", RegexOptions.IgnoreCase);
        return false;
    }

    // T-SQL → SQLite, only where they differ.
    static string Translate(List<Tok> st)
    {
        var sb = new StringBuilder();
        for (int j = 0; j < st.Count; j++)
        {
            var t = st[j]; var u = t.T.ToUpperInvariant();
            if (t.K == 'c') { sb.Append(' '); continue; }
            if (t.K == 's') { var v = Unq(t.T); sb.Append('\'').Append((ParseDate(v)?.ToString(DF) ?? v).Replace("'", "''")).Append('\''); continue; }
            if ((u == "DBO" || u == "[DBO]") && Near(st, j, 1) is int d and >= 0 && st[d].T == ".") { j = d; continue; }
            if (t.K == 'w' && u == "ISNULL") { sb.Append("ifnull"); continue; }
            if (t.K == 'w' && u == "STRING_AGG") { sb.Append("group_concat"); continue; }
            // DECIMAL and NUMERIC get float affinity, so their values are held as binary doubles.
            // They lose the exact decimal arithmetic that SQL Server gives them.
            if (t.K == 'w' && (u == "DECIMAL" || u == "NUMERIC")) { sb.Append("float ").Append(t.T); continue; }
            if (t.T == "+" && (IsStr(st, Near(st, j, -1), -1) || IsStr(st, Near(st, j, 1), 1))) { sb.Append("||"); continue; }
            sb.Append(t.T);
        }
        var s = Regex.Replace(sb.ToString(), @"(?i)\b(n?(?:var)?char|varbinary)\s*\(\s*max\s*\)", "$1");
        if (Regex.IsMatch(s, @"^\s*CREATE\s+TABLE\b", RegexOptions.IgnoreCase))
        {
            s = Regex.Replace(s, @"(?i)\b(?:big)?int\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)(\s+NOT\s+NULL)?(\s+PRIMARY\s+KEY)?", "INTEGER PRIMARY KEY AUTOINCREMENT");
            s = Regex.Replace(s, @"(?i)\b(n?(?:var)?char\b(?:\s*\(\s*\d+\s*\))?)", "$1 COLLATE NOCASE");
        }
        return s;
    }

    // CREATE PROCEDURE name @A type [= default], ... AS [BEGIN] body [END] → a row of __proc.
    void CreateProc(List<Tok> toks)
    {
        int j = toks.FindIndex(t => t.K == 'w' && t.T.ToUpperInvariant().StartsWith("PROC"));
        var name = new StringBuilder();
        for (j = Near(toks, j, 1); j >= 0 && (toks[j].K is 'w' or 'b' or 'q' || toks[j].T == "."); j = Near(toks, j, 1)) name.Append(toks[j].T);
        var pars = new List<string>(); var cur = new List<string>(); int depth = 0;
        for (; j >= 0 && !(depth == 0 && toks[j].T.Equals("AS", StringComparison.OrdinalIgnoreCase)); j = Near(toks, j, 1))
        {
            var t = toks[j].T;
            depth += t == "(" ? 1 : t == ")" ? -1 : 0;
            if (depth == 0 && t == ",") { pars.Add(string.Join(" ", cur)); cur.Clear(); }
            else if (!(depth == 0 && (t == "(" && cur.Count == 0 || t == ")"))) cur.Add(t);
        }
        if (j < 0) throw new SqlErr(156, "Incorrect syntax near the keyword 'PROCEDURE': AS expected.");
        if (cur.Count > 0) pars.Add(string.Join(" ", cur));
        var body = toks.Skip(j + 1).ToList();
        int b = Near(body, -1, 1), e = Near(body, body.Count, -1);
        if (b >= 0 && body[b].T.ToUpperInvariant() == "BEGIN" && body[e].T.ToUpperInvariant() == "END") body = body.Take(e).Skip(b + 1).ToList();
        using var c = C.CreateCommand();
        c.CommandText = "INSERT OR REPLACE INTO __proc VALUES (@n, @p, @b)";
        c.Parameters.AddWithValue("@n", Regex.Replace(name.ToString(), @"^(\[?dbo\]?\.)|[\[\]]", "", RegexOptions.IgnoreCase));
        c.Parameters.AddWithValue("@p", string.Join("\n", pars));
        c.Parameters.AddWithValue("@b", string.Concat(body.Select(t => t.T)));
        c.ExecuteNonQuery();
    }

    // EXEC[UTE] name arg, arg, ...: literals or @parameters of the batch, bound by position.
    void Call(List<Tok> t, Dictionary<string, object> prm, List<Res> outp, bool inProc)
    {
        int j = 1; string name = "";
        for (; j < t.Count && (t[j].K is 'w' or 'b' or 'q' || t[j].T == "."); j++) name += t[j].T;
        var args = new List<object>();
        for (; j < t.Count; j++)
        {
            var a = t[j];
            if (a.T == ",") continue;
            if (a.K == 's') args.Add(Unq(a.T));
            else if (a.K == 'p') args.Add(prm.TryGetValue(a.T, out var v) ? v : throw new SqlErr(137, $"Must declare the scalar variable \"{a.T}\"."));
            else if (a.T.ToUpperInvariant() == "NULL") args.Add(null);
            else if (a.T == "-" && j + 1 < t.Count) args.Add("-" + t[++j].T);
            else args.Add(a.T);
        }
        RunProc(name, args, null, outp);
        outp.Add(new Res { ProcEnd = true, InProc = inProc });
    }

    public void RunProc(string name, List<object> pos, Dictionary<string, object> named, List<Res> outp)
    {
        name = Regex.Replace(name, @"^(\[?dbo\]?\.)|[\[\]]", "", RegexOptions.IgnoreCase);
        string pars, body;
        using (var c = C.CreateCommand())
        {
            c.CommandText = "SELECT params, body FROM __proc WHERE name = @n";
            c.Parameters.AddWithValue("@n", name);
            using var r = c.ExecuteReader();
            if (!r.Read()) throw new SqlErr(2812, $"Could not find stored procedure '{name}'.");
            pars = r.GetString(0); body = r.GetString(1);
        }
        var p = new Dictionary<string, object>();
        int i = 0;
        foreach (var decl in pars.Split('\n', StringSplitOptions.RemoveEmptyEntries))
        {
            // A parameter marked OUT or OUTPUT is bound like an input, and its value never goes
            // back to the caller, unlike SQL Server.
            var m = Regex.Match(decl, @"^(@\w+)\s+(.*?)(?:\s*=\s*(.*?))?(?:\s+OUT(?:PUT)?)?$", RegexOptions.IgnoreCase);
            var pn = m.Groups[1].Value;
            object v = null; bool has;
            if (named != null) has = named.TryGetValue(pn, out v);
            else if (has = i < pos.Count) v = pos[i];
            if (!has)
            {
                if (!m.Groups[3].Success) throw new SqlErr(201, $"Procedure or function '{name}' expects parameter '{pn}', which was not supplied.");
                var dv = m.Groups[3].Value;
                v = dv.ToUpperInvariant() == "NULL" ? null : dv.StartsWith("'") || dv.StartsWith("N'") ? Unq(dv) : dv;
            }
            p[pn] = Conv(v, m.Groups[2].Value.ToLowerInvariant());
            i++;
        }
        bool nc = nocount;
        try { Run(body, p, outp, true); } finally { nocount = nc; }
    }

    static object Conv(object v, string type)
    {
        if (v == null || v is DBNull) return null;
        try
        {
            if (type.Contains("date")) return v is DateTime d ? d.ToString(DF) : ParseDate(v.ToString())?.ToString(DF) ?? v.ToString();
            if (type.Contains("int") || type == "bit") return v is string s ? (long)decimal.Parse(s, Inv) : Convert.ToInt64(v, Inv);
            if (Regex.IsMatch(type, "dec|num|float|real|money")) return Convert.ToDouble(v, Inv);
        }
        catch (FormatException) { throw new SqlErr(8114, $"Error converting data type nvarchar to {type}."); }
        return Bind(v is double x ? x.ToString(Inv) : v is DateTime dt ? dt.ToString(DF) : v.ToString());
    }

    // A value from the client, as SQLite stores it (dates as text, decimals as double, date strings brought to one form).
    public static object Bind(object v) => v switch
    {
        DateTime d => d.ToString(DF),
        decimal m => (double)m,
        bool b => b ? 1L : 0L,
        string s => ParseDate(s)?.ToString(DF) ?? s,
        _ => v
    };

    static readonly Regex D1 = new(@"^(\d{4})[-/](\d{1,2})[-/](\d{1,2})(?:[ T](\d{1,2}):(\d{2})(?::(\d{2})(?:\.\d+)?)?)?$"),
        D2 = new(@"^(\d{1,2})/(\d{1,2})/(\d{4})(?: (\d{1,2}):(\d{2})(?::(\d{2})(?:\.\d+)?)?(?: ?([AP]M))?)?$", RegexOptions.IgnoreCase);

    public static DateTime? ParseDate(string s)
    {
        var m = D1.Match(s); int y = 1, mo = 2, d = 3;
        if (!m.Success) { m = D2.Match(s); y = 3; mo = 1; d = 2; }
        if (!m.Success) return null;
        int G(int k) => m.Groups[k].Success ? int.Parse(m.Groups[k].Value) : 0;
        int h = G(4);
        if (m.Groups[7].Success) h = h % 12 + (m.Groups[7].Value.ToUpperInvariant() == "PM" ? 12 : 0);
        try { return new DateTime(G(y), G(mo), G(d), h, G(5), G(6)); } catch { return null; }
    }
}
