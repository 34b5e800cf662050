// Stand-in for SQL Server: a TDS listener on 127.0.0.1 that hands each statement to SQLite.
// TSql.cs: the T-SQL spellings SQLite lacks. Functions are registered on the SQLite connection;
// only what a function cannot do is rewritten in the statement text (outside string literals).
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using SQLitePCL;

namespace SqlServerStandIn;

static class TSql
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    // ---------------------------------------------------------------- functions on the connection

    public static void RegisterFunctions(SqliteConnection c)
    {
        c.CreateFunction("getdate", () => DateText(DateTime.Now));
        c.CreateFunction("getutcdate", () => DateText(DateTime.UtcNow));
        c.CreateFunction("len", (object s) => Null(s) ? null : (object)(long)ToText(s).TrimEnd(' ').Length);
        c.CreateFunction("left", (object s, long n) => Null(s) ? null : Sub(ToText(s), 0, (int)n));
        c.CreateFunction("right", (object s, long n) => Null(s) ? null : Right(ToText(s), (int)n));
        c.CreateFunction("charindex", (object f, object s) => CharIndex(f, s, 1));
        c.CreateFunction("charindex", (object f, object s, long start) => CharIndex(f, s, start));
        c.CreateFunction("space", (long n) => new string(' ', (int)Math.Max(0, n)));
        c.CreateFunction("replicate", (object s, long n) => Null(s) ? null : string.Concat(Enumerable.Repeat(ToText(s), (int)Math.Max(0, n))));
        c.CreateFunction("isnumeric", (object s) => !Null(s) && double.TryParse(ToText(s), NumberStyles.Any, Inv, out _) ? 1L : 0L);
        c.CreateFunction("round", (object v, long digits, long truncate) => Null(v) ? null : (object)Round(ToDecimal(v), (int)digits, truncate != 0));
        c.CreateFunction("newid", () => Guid.NewGuid().ToString().ToUpperInvariant());
        c.CreateFunction("scope_identity", () => c.Handle == null ? 0L : SQLitePCL.raw.sqlite3_last_insert_rowid(c.Handle));
        c.CreateFunction("year", (object d) => Null(d) ? null : (object)(long)ToDate(d).Year);
        c.CreateFunction("month", (object d) => Null(d) ? null : (object)(long)ToDate(d).Month);
        c.CreateFunction("day", (object d) => Null(d) ? null : (object)(long)ToDate(d).Day);
        c.CreateFunction("datepart", (string part, object d) => Null(d) ? null : (object)DatePart(part, ToDate(d)));
        c.CreateFunction("dateadd", (string part, object n, object d) => Null(d) || Null(n) ? null : DateText(DateAdd(part, (long)Math.Truncate(ToDouble(n)), ToDate(d))));
        c.CreateFunction("datediff", (string part, object a, object b) => Null(a) || Null(b) ? null : (object)DateDiff(part, ToDate(a), ToDate(b)));
        c.CreateFunction("convert", (string type, object v) => Convert(type, v, -1));
        c.CreateFunction("convert", (string type, object v, long style) => Convert(type, v, style));
        c.CreateFunction("schema_name", (object id) => "dbo");   // every table is in dbo (schema id 1, see sys.tables)
        c.CreateFunction("object_id", (object name) => Null(name) ? null : ToText(name).Split('.')[^1].Trim('[', ']', '"').ToLowerInvariant());   // see Catalog
    }

    static bool Null(object v) => v == null || v is DBNull;
    static string Sub(string s, int start, int n) => s.Substring(start, Math.Max(0, Math.Min(n, s.Length - start)));
    static string Right(string s, int n) => n >= s.Length ? s : s.Substring(s.Length - Math.Max(0, n));
    static object CharIndex(object find, object s, long start)
    {
        if (Null(find) || Null(s)) return null;
        int from = (int)Math.Max(0, start - 1);
        string text = ToText(s);
        return from > text.Length ? 0L : (long)(text.IndexOf(ToText(find), from, StringComparison.OrdinalIgnoreCase) + 1);
    }
    static double Round(decimal v, int digits, bool truncate)
    {
        decimal p = Tds.Pow10(Math.Abs(digits));
        if (digits < 0) return (double)((truncate ? decimal.Truncate(v / p) : Math.Round(v / p, MidpointRounding.AwayFromZero)) * p);
        return (double)(truncate ? decimal.Truncate(v * p) / p : Math.Round(v, digits, MidpointRounding.AwayFromZero));
    }

    // ---------------------------------------------------------------- values

    /// <summary>Date/time as stored in SQLite text: "yyyy-MM-dd" at midnight, else with the time.
    /// Parameters are bound the same way, so comparisons between them order as in T-SQL.</summary>
    public static string DateText(DateTime d) =>
        d.TimeOfDay == TimeSpan.Zero ? d.ToString("yyyy-MM-dd", Inv)
        : d.ToString(d.Millisecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fff", Inv);

    public static string ToText(object v) => v switch
    {
        string s => s,
        long l => l.ToString(Inv),
        double d => d.ToString("0.###############", Inv),
        decimal m => m.ToString(Inv),
        byte[] b => Encoding.UTF8.GetString(b),
        DateTime t => DateText(t),
        _ => System.Convert.ToString(v, Inv)
    };

    public static long ToLong(object v, string type = "int")
    {
        if (v is long l) return l;
        if (v is double d) return (long)Math.Truncate(d);
        string s = ToText(v).Trim();
        if (s == "") return 0;                                  // CAST('' AS int) is 0
        if (long.TryParse(s, NumberStyles.Integer, Inv, out l)) return l;
        throw new FormatException($"Conversion failed when converting the nvarchar value '{s}' to data type {type}.");
    }

    public static double ToDouble(object v)
    {
        if (v is long l) return l;
        if (v is double d) return d;
        string s = ToText(v).Trim();
        if (s == "") return 0;                                  // CAST('' AS float) is 0, and so for bit
        if (double.TryParse(s, NumberStyles.Float, Inv, out d)) return d;
        throw new FormatException($"Error converting data type nvarchar to numeric ('{s}').");
    }

    /// <summary>Decimal/numeric refuse blank text (money takes it as 0, see Money).</summary>
    public static decimal ToDecimal(object v)
    {
        if (v is long l) return l;
        if (v is double d) return (decimal)d;
        string s = ToText(v).Trim();
        if (decimal.TryParse(s, NumberStyles.Float, Inv, out var m)) return m;
        throw new FormatException($"Error converting data type nvarchar to numeric ('{s}').");
    }

    /// <summary>CAST('' AS money) is 0.</summary>
    public static decimal ToMoney(object v) => v is string s && s.Trim() == "" ? 0m : ToDecimal(v);

    static readonly string[] DateFormats = { "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyyMMdd", "yyyy-MM-dd HH:mm" };

    public static DateTime ToDate(object v, long style = -1)
    {
        if (v is DateTime dt) return dt;
        if (v is long || v is double) return Tds.Epoch1900.AddDays(ToDouble(v)); // T-SQL: number = days since 1900-01-01
        string s = ToText(v).Trim();
        if (s == "") return Tds.Epoch1900;                      // CAST('' AS datetime) is 1900-01-01
        if (style is 103 or 104 or 105 && DateTime.TryParseExact(s, new[] { "dd/MM/yyyy", "dd.MM.yyyy", "dd-MM-yyyy", "dd/MM/yyyy HH:mm:ss" }, Inv, DateTimeStyles.None, out dt)) return dt;
        if (DateTime.TryParseExact(s, DateFormats, Inv, DateTimeStyles.None, out dt)) return dt;
        if (DateTime.TryParse(s, Inv, DateTimeStyles.None, out dt)) return dt;
        throw new FormatException($"Conversion failed when converting date and/or time from character string ('{s}').");
    }

    // ---------------------------------------------------------------- conversion on write

    /// <summary>SQL Server converts what is written into a column to the column's type; SQLite keeps
    /// text that is not a number as text. The code writes blank text ('' or spaces) into numeric and
    /// date columns, which SQL Server stores as 0 (int, bit, float, money types) or 1900-01-01
    /// (datetime, smalldatetime) and refuses for decimal/numeric. Two triggers on the table, after
    /// INSERT and after UPDATE of those columns, do the same to the row just written. Made again
    /// whenever the table is created or altered; a table without such columns gets none.</summary>
    public static void ConvertOnWrite(sqlite3 h, string table)
    {
        var set = new List<(string column, string value)>();
        var refuse = new List<string>();
        string schema = "main";                             // a trigger is made in its table's database
        raw.sqlite3_prepare_v2(h, "SELECT schema FROM pragma_table_list(?) WHERE schema <> 'temp'", out sqlite3_stmt where);
        using (where)
        {
            raw.sqlite3_bind_text(where, 1, table);
            if (raw.sqlite3_step(where) == raw.SQLITE_ROW) schema = raw.sqlite3_column_text(where, 0).utf8_to_string();
        }
        raw.sqlite3_prepare_v2(h, "SELECT name, type FROM pragma_table_info(?)", out sqlite3_stmt columns);
        using (columns)
        {
            raw.sqlite3_bind_text(columns, 1, table);
            while (raw.sqlite3_step(columns) == raw.SQLITE_ROW)
            {
                string column = raw.sqlite3_column_text(columns, 0).utf8_to_string(), type = raw.sqlite3_column_text(columns, 1).utf8_to_string() ?? "";
                switch (ParseType(type).name)
                {
                    case "int": case "integer": case "bigint": case "smallint": case "tinyint": case "bit":
                    case "float": case "real": case "money": case "smallmoney":
                        set.Add((column, "0")); break;
                    case "datetime": case "smalldatetime": set.Add((column, "'1900-01-01'")); break;
                    case "decimal": case "numeric": refuse.Add(column); break;
                }
            }
        }
        string Id(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";
        string Blank(string column) => $"trim(NEW.{Id(column)}) = ''";
        string Any(List<string> c, int from, int to) =>     // balanced OR: a table has hundreds of such columns
            to - from == 1 ? c[from] : $"({Any(c, from, (from + to) / 2)} OR {Any(c, (from + to) / 2, to)})";
        var all = set.Select(x => x.column).Concat(refuse).ToList();
        string body = (refuse.Count == 0 ? "" : $"SELECT RAISE(ABORT, 'Error converting data type nvarchar to numeric.') WHERE {Any(refuse.Select(Blank).ToList(), 0, refuse.Count)}; ")
            + (set.Count == 0 ? "" : $"UPDATE {Id(table)} SET {string.Join(", ", set.Select(x => $"{Id(x.column)} = CASE WHEN trim({Id(x.column)}) = '' THEN {x.value} ELSE {Id(x.column)} END"))} WHERE rowid = NEW.rowid; ");
        string when = all.Count == 0 ? null : Any(all.Select(Blank).ToList(), 0, all.Count);
        var sql = new StringBuilder();
        foreach (var (suffix, on) in new[] { ("$blank_insert", "INSERT"), ("$blank_update", $"UPDATE OF {string.Join(", ", all.Select(Id))}") })
        {
            sql.Append($"DROP TRIGGER IF EXISTS {Id(schema)}.{Id(table + suffix)}; ");
            if (when != null) sql.Append($"CREATE TRIGGER {Id(schema)}.{Id(table + suffix)} AFTER {on} ON {Id(table)} WHEN {when} BEGIN {body}END; ");
        }
        if (raw.sqlite3_exec(h, sql.ToString()) != raw.SQLITE_OK) throw new InvalidOperationException(raw.sqlite3_errmsg(h).utf8_to_string());
    }

    static readonly Regex TableStatement = new(@"^\s*(?:CREATE\s+(?:TEMP(?:ORARY)?\s+)?TABLE\s+(?:IF\s+NOT\s+EXISTS\s+)?|ALTER\s+TABLE\s+)(?:\w+\.)?(""[^""]+""|\[[^\]]+\]|[^\s(]+)", RegexOptions.IgnoreCase);

    /// <summary>The table a CREATE TABLE or ALTER TABLE statement names (without its database), else null.</summary>
    public static string TableOf(string statement)
    {
        var m = TableStatement.Match(statement);
        return m.Success ? m.Groups[1].Value.Trim('"', '[', ']') : null;
    }

    // ---------------------------------------------------------------- date functions

    static string Part(string p) => p.ToLowerInvariant() switch
    {
        "year" or "yy" or "yyyy" => "year",
        "quarter" or "qq" or "q" => "quarter",
        "month" or "mm" or "m" => "month",
        "dayofyear" or "dy" or "y" => "dayofyear",
        "day" or "dd" or "d" => "day",
        "week" or "wk" or "ww" => "week",
        "weekday" or "dw" or "w" => "weekday",
        "hour" or "hh" => "hour",
        "minute" or "mi" or "n" => "minute",
        "second" or "ss" or "s" => "second",
        "millisecond" or "ms" => "millisecond",
        _ => throw new ArgumentException($"'{p}' is not a recognized datepart option.")
    };

    static long DatePart(string part, DateTime d) => Part(part) switch
    {
        "year" => d.Year, "quarter" => (d.Month + 2) / 3, "month" => d.Month, "dayofyear" => d.DayOfYear,
        "day" => d.Day, "week" => Inv.Calendar.GetWeekOfYear(d, CalendarWeekRule.FirstDay, DayOfWeek.Sunday),
        "weekday" => (int)d.DayOfWeek + 1, "hour" => d.Hour, "minute" => d.Minute, "second" => d.Second,
        _ => d.Millisecond
    };

    static DateTime DateAdd(string part, long n, DateTime d) => Part(part) switch
    {
        "year" => d.AddYears((int)n), "quarter" => d.AddMonths((int)n * 3), "month" => d.AddMonths((int)n),
        "dayofyear" or "day" or "weekday" => d.AddDays(n), "week" => d.AddDays(7 * n),
        "hour" => d.AddHours(n), "minute" => d.AddMinutes(n), "second" => d.AddSeconds(n), _ => d.AddMilliseconds(n)
    };

    /// <summary>T-SQL DATEDIFF: the number of part boundaries crossed from a to b.</summary>
    static long DateDiff(string part, DateTime a, DateTime b)
    {
        static long Ticks(DateTime x, long unit) => x.Ticks / unit;
        return Part(part) switch
        {
            "year" => b.Year - a.Year,
            "quarter" => (b.Year - a.Year) * 4 + (b.Month - 1) / 3 - (a.Month - 1) / 3,
            "month" => (b.Year - a.Year) * 12 + b.Month - a.Month,
            "week" => (long)((b.Date.AddDays(-(int)b.DayOfWeek) - a.Date.AddDays(-(int)a.DayOfWeek)).TotalDays / 7),
            "hour" => Ticks(b, TimeSpan.TicksPerHour) - Ticks(a, TimeSpan.TicksPerHour),
            "minute" => Ticks(b, TimeSpan.TicksPerMinute) - Ticks(a, TimeSpan.TicksPerMinute),
            "second" => Ticks(b, TimeSpan.TicksPerSecond) - Ticks(a, TimeSpan.TicksPerSecond),
            "millisecond" => Ticks(b, TimeSpan.TicksPerMillisecond) - Ticks(a, TimeSpan.TicksPerMillisecond),
            _ => (long)(b.Date - a.Date).TotalDays
        };
    }

    // ---------------------------------------------------------------- CONVERT / CAST

    /// <summary>"decimal(18, 2)" -> ("decimal", [18, 2]); "nvarchar(max)" -> ("nvarchar", [-1]).</summary>
    public static (string name, int[] args) ParseType(string type)
    {
        string t = type.Replace("[", "").Replace("]", "").Trim().ToLowerInvariant();
        int p = t.IndexOf('(');
        string name = (p < 0 ? t : t.Substring(0, p)).Trim();
        name = name.Split(' ', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() ?? "";
        if (name == "national" || name == "long") name = t.Contains("var") ? "nvarchar" : "nchar";
        if (p < 0) return (name, Array.Empty<int>());
        var args = t.Substring(p + 1).TrimEnd(')', ' ').Split(',')
            .Select(a => a.Trim() == "max" ? -1 : int.TryParse(a.Trim(), out int n) ? n : 0).ToArray();
        return (name, args);
    }

    /// <summary>CONVERT(type, value[, style]) and CAST(value AS type), computed as T-SQL would.</summary>
    static object Convert(string type, object v, long style)
    {
        if (Null(v)) return null;
        var (name, args) = ParseType(type);
        switch (name)
        {
            case "int": case "integer": case "bigint": case "smallint": case "tinyint":
                return v is string ? ToLong(v, name) : (object)(long)Math.Truncate(ToDouble(v));
            case "bit": return v is string s0 && bool.TryParse(s0, out bool b) ? (b ? 1L : 0L) : ToDouble(v) != 0 ? 1L : 0L;
            case "float": case "real": return ToDouble(v);
            case "decimal": case "numeric": case "money": case "smallmoney":
                {
                    int scale = name.EndsWith("money") ? 4 : args.Length > 1 ? args[1] : 0;
                    return (double)Math.Round(name.EndsWith("money") ? ToMoney(v) : ToDecimal(v), scale, MidpointRounding.AwayFromZero);
                }
            case "date": return ToDate(v, style).ToString("yyyy-MM-dd", Inv);
            case "datetime": case "smalldatetime": case "datetime2": return DateText(ToDate(v, style));
            case "time": return ToDate(v, style).ToString("HH:mm:ss", Inv);
            case "char": case "varchar": case "nchar": case "nvarchar": case "text": case "ntext": case "sysname":
                {
                    string s = style >= 0 && !(v is long || v is double) ? DateStyle(ToDate(v), style) : ToText(v);
                    int len = args.Length > 0 ? args[0] : 30;
                    return len > 0 && s.Length > len ? s.Substring(0, len) : s;
                }
            case "binary": case "varbinary": case "image": return v is byte[] ? v : Encoding.UTF8.GetBytes(ToText(v));
            case "uniqueidentifier": return Guid.Parse(ToText(v)).ToString().ToUpperInvariant();
        }
        throw new ArgumentException($"Type {type} is not a defined system type.");
    }

    static string DateStyle(DateTime d, long style) => d.ToString(style switch
    {
        101 => "MM/dd/yyyy", 102 => "yyyy.MM.dd", 103 => "dd/MM/yyyy", 104 => "dd.MM.yyyy", 105 => "dd-MM-yyyy",
        106 => "dd MMM yyyy", 107 => "MMM dd, yyyy", 108 => "HH:mm:ss", 110 => "MM-dd-yyyy", 111 => "yyyy/MM/dd",
        112 => "yyyyMMdd", 23 => "yyyy-MM-dd", 120 => "yyyy-MM-dd HH:mm:ss", 121 => "yyyy-MM-dd HH:mm:ss.fff",
        126 => "yyyy-MM-ddTHH:mm:ss.fff", _ => "MMM d yyyy h:mmtt"
    }, Inv);

    // ---------------------------------------------------------------- text rewriting

    enum TokenKind { Ws, Str, Word, QIdent, Num, Punct }
    record Tok(TokenKind Kind, string Text)
    {
        public bool Is(string s) => (Kind == TokenKind.Word || Kind == TokenKind.Punct) && string.Equals(Text, s, StringComparison.OrdinalIgnoreCase);
    }

    static List<Tok> Lex(string s)
    {
        var t = new List<Tok>();
        int i = 0;
        while (i < s.Length)
        {
            char c = s[i];
            int st = i;
            if (char.IsWhiteSpace(c)) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; t.Add(new(TokenKind.Ws, s[st..i])); }
            else if (c == '-' && i + 1 < s.Length && s[i + 1] == '-') { while (i < s.Length && s[i] != '\n') i++; t.Add(new(TokenKind.Ws, " ")); }
            else if (c == '/' && i + 1 < s.Length && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? s.Length : e + 2; t.Add(new(TokenKind.Ws, " ")); }
            else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < s.Length && s[i + 1] == '\'' && (i == 0 || !IsWordChar(s[i - 1]))))
            {
                if (c != '\'') { i++; st = i; }   // N'..' -> '..'
                i++;
                while (i < s.Length) { if (s[i] == '\'') { if (i + 1 < s.Length && s[i + 1] == '\'') i += 2; else break; } else i++; }
                i = Math.Min(i + 1, s.Length);
                t.Add(new(TokenKind.Str, s[st..i]));
            }
            else if (c == '"' || c == '[') { char e = c == '"' ? '"' : ']'; int end = s.IndexOf(e, i + 1); i = end < 0 ? s.Length : end + 1; t.Add(new(TokenKind.QIdent, s[st..i])); }
            else if (char.IsDigit(c) || (c == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
            {
                while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '.' || ((s[i] == '+' || s[i] == '-') && (s[i - 1] == 'e' || s[i - 1] == 'E')))) i++;
                t.Add(new(TokenKind.Num, s[st..i]));
            }
            else if (IsWordChar(c)) { while (i < s.Length && IsWordChar(s[i])) i++; t.Add(new(TokenKind.Word, s[st..i])); }
            else
            {
                string two = i + 1 < s.Length ? s.Substring(i, 2) : "";
                i += two is "<=" or ">=" or "<>" or "!=" or "||" or "!<" or "!>" ? 2 : 1;
                t.Add(new(TokenKind.Punct, s[st..i]));
            }
        }
        return t;
    }

    static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '$';

    static int Next(List<Tok> t, int i) { for (i++; i < t.Count; i++) if (t[i].Kind != TokenKind.Ws) return i; return t.Count; }
    static int Prev(List<Tok> t, int i) { for (i--; i >= 0; i--) if (t[i].Kind != TokenKind.Ws) return i; return -1; }
    static bool At(List<Tok> t, int i, string s) => i >= 0 && i < t.Count && t[i].Is(s);
    static string Join(List<Tok> t, int from, int to) => string.Concat(t.Skip(from).Take(to - from).Select(x => x.Text)).Trim();

    /// <summary>Index of the parenthesis that closes the one at i (forwards) or opens the one at i (backwards).</summary>
    static int Match(List<Tok> t, int i, int dir = 1)
    {
        int depth = 0;
        for (; i >= 0 && i < t.Count; i += dir)
        {
            if (t[i].Is("(")) depth += dir;
            else if (t[i].Is(")")) depth -= dir;
            if (depth == 0) return i;
        }
        return dir > 0 ? t.Count - 1 : 0;
    }

    static readonly HashSet<string> DatePartFunctions = new(StringComparer.OrdinalIgnoreCase) { "datediff", "dateadd", "datepart", "datename" };
    static readonly HashSet<string> TextFunctions = new(StringComparer.OrdinalIgnoreCase)
        { "left", "right", "substring", "substr", "replace", "upper", "lower", "ltrim", "rtrim", "trim", "concat", "space", "replicate", "char", "nchar" };
    static readonly HashSet<string> CharTypes = new(StringComparer.OrdinalIgnoreCase) { "char", "varchar", "nchar", "nvarchar", "text", "ntext", "varbinary", "binary" };

    /// <summary>The catalog views the code reads, from SQLite's: every object in schema dbo (id 1), named
    /// without regard to case as on SQL Server; an object's id is its name in lower case (see object_id).</summary>
    static readonly Dictionary<string, string> Catalog = new(StringComparer.OrdinalIgnoreCase)
    {
        ["tables"] = "SELECT name COLLATE NOCASE AS name, 1 AS schema_id, lower(name) AS object_id FROM sqlite_master WHERE type = 'table'",
        ["views"] = "SELECT name COLLATE NOCASE AS name, 1 AS schema_id, lower(name) AS object_id FROM sqlite_master WHERE type = 'view'",
        ["objects"] = "SELECT name COLLATE NOCASE AS name, 1 AS schema_id, lower(name) AS object_id, CASE type WHEN 'table' THEN 'U' ELSE 'V' END AS type FROM sqlite_master WHERE type IN ('table', 'view')",
        ["columns"] = "SELECT c.name COLLATE NOCASE AS name, lower(m.name) AS object_id, c.cid + 1 AS column_id FROM sqlite_master m, pragma_table_info(m.name) c WHERE m.type IN ('table', 'view')",
    };

    /// <summary>Rewrites the T-SQL spellings that SQLite can't parse; the rest goes through as written.</summary>
    public static string Rewrite(string sql)
    {
        var t = Lex(sql);
        t.Add(new(TokenKind.Punct, ""));            // end mark: t[Next(t, i)] always exists
        for (int i = 0; i < t.Count; i++)
        {
            var tk = t[i];
            int n = Next(t, i);
            // dbo.table, [dbo].[table] -> table
            if ((tk.Is("dbo") || tk.Text.Equals("[dbo]", StringComparison.OrdinalIgnoreCase)) && At(t, i + 1, ".")) { t.RemoveRange(i, 2); i--; }
            // sys.tables, sys.views, sys.objects, sys.columns (the catalog, as a table of a FROM) -> SQLite's catalog
            else if (tk.Is("sys") && At(t, i + 1, ".") && i + 2 < t.Count && Catalog.TryGetValue(t[i + 2].Text, out string view) && !At(t, i + 3, "."))
            { string name = t[i + 2].Text.ToLowerInvariant(); t.RemoveRange(i, 3); t.Insert(i, new(TokenKind.Word, $"({view}) AS {name}")); }
            // ALTER TABLE t ALTER COLUMN c <text type> -> nothing: SQLite keeps text of any length in a text column
            else if (tk.Is("alter") && At(t, n, "table") && Find(t, Next(t, n), StatementEnd(t, i), "alter") is int at && At(t, Next(t, at), "column")
                     && Next(t, Next(t, Next(t, at))) is int to && to < t.Count && CharTypes.Contains(t[to].Text))
            { t.RemoveRange(i, StatementEnd(t, i) - i); i--; }
            // WITH (NOLOCK) -> nothing
            else if (tk.Is("with") && At(t, n, "(") && At(t, Next(t, n), "nolock")) { t.RemoveRange(i, Match(t, n) - i + 1); i--; }
            // SET NOCOUNT ON, SET IDENTITY_INSERT t ON, SET ANSI_NULLS OFF ... -> nothing
            else if (tk.Is("set") && t[n].Kind is TokenKind.Word or TokenKind.QIdent && (At(t, Next(t, n), "on") || At(t, Next(t, n), "off")))
            { t.RemoveRange(i, Next(t, n) - i + 1); i--; }
            else if (tk.Is("set") && t[n].Kind == TokenKind.Word && t[Next(t, n)].Kind is TokenKind.Word or TokenKind.QIdent && (At(t, Next(t, Next(t, n)), "on") || At(t, Next(t, Next(t, n)), "off")))
            { t.RemoveRange(i, Next(t, Next(t, n)) - i + 1); i--; }
            // ISNULL(a, b) -> IFNULL(a, b): ISNULL is an operator keyword in SQLite
            else if (tk.Is("isnull") && At(t, n, "(")) t[i] = new(TokenKind.Word, "IFNULL");
            else if (tk.Is("@@identity")) t[i] = new(TokenKind.Word, "last_insert_rowid()");
            else if (tk.Is("@@rowcount")) t[i] = new(TokenKind.Word, "changes()");
            // DATEDIFF(dd, a, b) -> DATEDIFF('dd', a, b): the date part becomes a string argument
            else if (tk.Kind == TokenKind.Word && DatePartFunctions.Contains(tk.Text) && At(t, n, "(") && t[Next(t, n)].Kind == TokenKind.Word)
                t[Next(t, n)] = new(TokenKind.Str, "'" + t[Next(t, n)].Text + "'");
            // CAST(x AS type) -> CONVERT('type', x)
            else if (tk.Is("cast") && At(t, n, "("))
            {
                int close = Match(t, n), depth = 0, asAt = -1;
                for (int j = n + 1; j < close; j++)
                {
                    if (t[j].Is("(")) depth++; else if (t[j].Is(")")) depth--;
                    else if (depth == 0 && t[j].Is("as")) asAt = j;
                }
                if (asAt < 0) continue;
                string type = Join(t, asAt + 1, close);
                t.RemoveRange(asAt, close - asAt);
                t.InsertRange(n + 1, new Tok[] { new(TokenKind.Str, Quote(type)), new(TokenKind.Punct, ",") });
                t[i] = new(TokenKind.Word, "CONVERT");
            }
            // CONVERT(type, x[, style]) -> CONVERT('type', x[, style])
            else if (tk.Is("convert") && At(t, n, "(") && t[Next(t, n)].Kind != TokenKind.Str)
            {
                int depth = 0, j = n + 1;
                for (; j < t.Count; j++)
                {
                    if (t[j].Is("(")) depth++; else if (t[j].Is(")")) depth--;
                    else if (depth == 0 && t[j].Is(",")) break;
                }
                string type = Join(t, n + 1, j);
                t.RemoveRange(n + 1, j - n - 1);
                t.Insert(n + 1, new(TokenKind.Str, Quote(type)));
            }
            // SELECT [DISTINCT] TOP n ... -> SELECT ... LIMIT n (at the end of that SELECT)
            else if (tk.Is("top") && (At(t, Prev(t, i), "select") || At(t, Prev(t, i), "distinct") || At(t, Prev(t, i), "all")))
            {
                int end = t[n].Is("(") ? Match(t, n) : n;
                string count = Join(t, n, end + 1);
                t.RemoveRange(i, end - i + 1);
                int depth = 0, j = i;
                for (; j < t.Count; j++)
                {
                    if (t[j].Is("(")) depth++;
                    else if (t[j].Is(")") && --depth < 0) break;
                    else if (depth == 0 && t[j].Is(";")) break;
                }
                t.InsertRange(j, new Tok[] { new(TokenKind.Ws, " "), new(TokenKind.Word, "LIMIT"), new(TokenKind.Ws, " "), new(TokenKind.Word, count), new(TokenKind.Ws, " ") });
            }
            // OFFSET a ROWS FETCH NEXT b ROWS ONLY -> LIMIT b OFFSET a
            else if (tk.Is("offset"))
            {
                int rows = n; while (rows < t.Count && !t[rows].Is("rows") && !t[rows].Is("row")) rows++;
                int fetch = Next(t, rows), next = Next(t, fetch), rows2 = next;
                if (!At(t, fetch, "fetch")) continue;
                while (rows2 < t.Count && !t[rows2].Is("rows") && !t[rows2].Is("row")) rows2++;
                int only = Next(t, rows2);
                string offset = Join(t, n, rows), limit = Join(t, next + 1, rows2);
                t.RemoveRange(i, (At(t, only, "only") ? only : rows2) - i + 1);
                t.Insert(i, new(TokenKind.Word, $"LIMIT {limit} OFFSET {offset}"));
            }
            // nvarchar(max) -> nvarchar: SQLite type names take numbers only
            else if (tk.Is("(") && At(t, n, "max") && At(t, Next(t, n), ")") && t[Prev(t, i)].Kind == TokenKind.Word && CharTypes.Contains(t[Prev(t, i)].Text))
                t.RemoveRange(i, Next(t, n) - i + 1);
            else if (tk.Is("create") && At(t, n, "table")) CreateTable(t, Next(t, n));
            // INSERT t (..) -> INSERT INTO t (..); DELETE t WHERE -> DELETE FROM t WHERE
            else if ((tk.Is("insert") || tk.Is("delete")) && StatementStart(t, i) && t[n].Kind is TokenKind.Word or TokenKind.QIdent && !At(t, n, "into") && !At(t, n, "from"))
            {
                if (tk.Is("delete") && At(t, Next(t, n), "from")) DeleteFrom(t, i, n);
                else t.Insert(n, new(TokenKind.Word, tk.Is("insert") ? "INTO " : "FROM "));
            }
            else if (tk.Is("delete") && StatementStart(t, i) && At(t, n, "from") && At(t, Next(t, Next(t, n)), "from")) DeleteFrom(t, i, Next(t, n));
            else if (tk.Is("update") && StatementStart(t, i)) UpdateFrom(t, i);
            else if (tk.Is("create") && (At(t, n, "clustered") || At(t, n, "nonclustered"))) t.RemoveAt(n);
        }
        Separate(t);
        Concatenation(t);
        CompoundOrderBy(t);
        return string.Concat(t.Select(x => x.Text));
    }

    /// <summary>The ORDER BY of a UNION/EXCEPT/INTERSECT names result columns; T-SQL finds a column of
    /// the first SELECT by its name also when that SELECT writes it qualified (t.c), SQLite only by an
    /// alias or the same expression. A term that is a bare name of such a column becomes its position.</summary>
    static void CompoundOrderBy(List<Tok> t)
    {
        for (int o = 0; o < t.Count; o++)
        {
            if (!t[o].Is("order") || !At(t, Next(t, o), "by")) continue;
            // the compound the ORDER BY ends: back to its opening "(" or ";", its first SELECT at that depth
            int first = -1;
            bool compound = false;
            for (int j = o - 1, depth = 0; j >= 0; j--)
            {
                if (t[j].Is(")")) depth++;
                else if (t[j].Is("(")) { if (depth-- == 0) break; }
                else if (depth == 0 && t[j].Is(";")) break;
                else if (depth == 0 && (t[j].Is("union") || t[j].Is("except") || t[j].Is("intersect"))) compound = true;
                else if (depth == 0 && t[j].Is("select")) first = j;
            }
            if (!compound || first < 0) continue;
            // the first SELECT's result names: its alias, else the column's name after the last "."
            int listStart = Next(t, first);
            if (At(t, listStart, "distinct") || At(t, listStart, "all")) listStart = Next(t, listStart);
            int listEnd = Find(t, listStart, o, "from", "union", "except", "intersect");
            var names = new List<string>();
            foreach (var (a, b) in Items(t, listStart, listEnd))
            {
                var words = t.Skip(a).Take(b - a).Where(w => w.Kind != TokenKind.Ws).ToList();
                int n = words.Count;
                bool named = n > 0 && words[^1].Kind is TokenKind.Word or TokenKind.QIdent                   // c, t.c, x AS c, x c
                    && (n == 1 || (n == 3 && words[1].Is(".")) || words[^2].Is("as") || words[^2].Kind is TokenKind.Word or TokenKind.QIdent or TokenKind.Num or TokenKind.Str || words[^2].Is(")"));
                names.Add(named ? words[^1].Text.Trim('[', ']', '"') : null);
            }
            // the terms: up to the end of the statement (";", the closing ")", LIMIT)
            int termsEnd = Next(t, o);
            for (int depth = 0; ++termsEnd < t.Count;)
            {
                if (t[termsEnd].Is("(")) depth++;
                else if (t[termsEnd].Is(")") && depth-- == 0) break;
                else if (depth == 0 && (t[termsEnd].Is(";") || t[termsEnd].Is("limit") || t[termsEnd].Text == "")) break;
            }
            foreach (var (a, b) in Items(t, Next(t, Next(t, o)), termsEnd))
            {
                int name = a; while (name < b && t[name].Kind == TokenKind.Ws) name++;
                int after = Next(t, name);
                if (name >= b || t[name].Kind is not (TokenKind.Word or TokenKind.QIdent) || !(after >= b || t[after].Is("asc") || t[after].Is("desc"))) continue;
                int at = names.FindIndex(x => string.Equals(x, t[name].Text.Trim('[', ']', '"'), StringComparison.OrdinalIgnoreCase));
                if (at >= 0) t[name] = new(TokenKind.Num, (at + 1).ToString(Inv));
            }
        }
    }

    /// <summary>The comma-separated items between from and to at depth 0, as (start, end) token ranges.</summary>
    static List<(int a, int b)> Items(List<Tok> t, int from, int to)
    {
        var items = new List<(int a, int b)>();
        for (int j = from, a = from, depth = 0; j <= to; j++)
        {
            if (j < to && t[j].Is("(")) depth++; else if (j < to && t[j].Is(")")) depth--;
            else if (j == to || depth == 0 && t[j].Is(",")) { items.Add((a, j)); a = j + 1; }
        }
        return items;
    }

    /// <summary>T-SQL runs "INSERT .. UPDATE .." without ";" between statements; SQLite needs it.</summary>
    static void Separate(List<Tok> t)
    {
        string current = null;
        for (int i = 0, depth = 0; i < t.Count; i++)
        {
            if (t[i].Is("(")) depth++; else if (t[i].Is(")")) depth--;
            if (depth != 0 || t[i].Kind != TokenKind.Word) { if (depth == 0 && t[i].Is(";")) current = null; continue; }
            bool dml = t[i].Is("insert") || t[i].Is("update") || t[i].Is("delete");
            bool select = t[i].Is("select") && (current == "update" || current == "delete");
            if (!(dml || select) || !StatementStart(t, i)) continue;
            if (current != null) { t.Insert(i, new(TokenKind.Punct, ";")); i++; }
            current = t[i].Text.ToLowerInvariant();
        }
    }

    /// <summary>The id counter table (PelriZa.DBCommon.GetMaxID) is kept in a database file of its
    /// own, attached to every connection as "counters" (Program.Open), and found there by the
    /// statements' unqualified name. SQL Server gives out numbers on a second connection while
    /// the caller's transaction, which has already written, stays open (row locks, another table);
    /// SQLite has one writer per file, so in the same file the counter's insert would wait for that
    /// transaction until it timed out. A transaction that writes both files still commits or rolls
    /// back both together.</summary>
    public const string CounterTable = "DataNo_WebNew", CounterSchema = "counters";

    /// <summary>The counter table's file beside the database: SpinePay.db -> SpinePay.counters.db.</summary>
    public static string CounterPath(string dbPath) => Path.ChangeExtension(dbPath, ".counters.db");

    static string Quote(string s) => "'" + s.Replace("'", "''") + "'";

    /// <summary>CREATE TABLE: an IDENTITY column becomes INTEGER PRIMARY KEY AUTOINCREMENT, text
    /// columns compare case-insensitively (as the reported collation, *_CI_AS), DEFAULT GETDATE()
    /// gets the parentheses SQLite needs, CLUSTERED and ON [PRIMARY] go; the counter table is made
    /// in the counters database.</summary>
    static void CreateTable(List<Tok> t, int nameAt)
    {
        int name = At(t, nameAt + 1, ".") ? Next(t, nameAt + 1) : nameAt;          // [dbo.]name
        if (t[name].Text.Trim('[', ']', '"').Equals(CounterTable, StringComparison.OrdinalIgnoreCase) && !t[nameAt].Is(CounterSchema))
            t.Insert(name, new(TokenKind.Word, CounterSchema + "."));                       // see CounterTable
        int open = nameAt; while (open < t.Count && !t[open].Is("(")) open++;
        if (open >= t.Count) return;
        int close = Match(t, open);
        // ON [PRIMARY] / TEXTIMAGE_ON [PRIMARY] after the column list
        for (int j = Next(t, close); j < t.Count && (t[j].Is("on") || t[j].Is("textimage_on")); j = Next(t, close))
            t.RemoveRange(close + 1, Next(t, j) - close);
        string identity = null;
        var segments = new List<(int from, int to)>();
        for (int j = open + 1, start = open + 1, depth = 0; j <= close; j++)
        {
            if (t[j].Is("(")) depth++;
            else if (t[j].Is(")") && depth-- == 0 || depth == 0 && t[j].Is(",")) { segments.Add((start, j)); start = j + 1; }
        }
        for (int s = segments.Count - 1; s >= 0; s--)
        {
            var (from, to) = segments[s];
            for (int j = to - 1; j >= from; j--)
                if (t[j].Is("clustered") || t[j].Is("nonclustered")) { t.RemoveAt(j); to--; }
            int first = from; while (first < to && t[first].Kind == TokenKind.Ws) first++;
            if (first >= to || t[first].Is("constraint") || t[first].Is("primary") || t[first].Is("unique") || t[first].Is("foreign") || t[first].Is("check")) continue;
            int typeAt = Next(t, first), typeEnd = typeAt;
            while (typeEnd < to && (t[typeEnd].Kind is TokenKind.Word or TokenKind.QIdent or TokenKind.Ws) && !IsConstraintWord(t[typeEnd])) typeEnd++;
            if (typeEnd < to && t[typeEnd].Is("(")) typeEnd = Match(t, typeEnd) + 1;
            int idAt = -1, pk = -1, collate = -1;
            for (int j = typeEnd; j < to; j++)
            {
                if (t[j].Is("identity")) idAt = j;
                else if (t[j].Is("primary")) pk = j;
                else if (t[j].Is("collate")) collate = j;
            }
            if (idAt >= 0)
            {
                identity = t[first].Text.Trim('[', ']', '"');
                var cut = new List<(int a, int b)> { (idAt, At(t, Next(t, idAt), "(") ? Match(t, Next(t, idAt)) : idAt) };
                if (pk >= 0) cut.Add((pk, Next(t, pk)));
                foreach (var (a, b) in cut.OrderByDescending(x => x.a)) t.RemoveRange(a, b - a + 1);
                t.RemoveRange(typeAt, typeEnd - typeAt);
                t.Insert(typeAt, new(TokenKind.Word, "INTEGER PRIMARY KEY AUTOINCREMENT "));
                continue;
            }
            for (int j = to - 1; j >= typeEnd; j--)  // DEFAULT GETDATE() -> DEFAULT (GETDATE())
                if (t[j].Is("default") && t[Next(t, j)].Kind == TokenKind.Word && At(t, Next(t, Next(t, j)), "("))
                {
                    int fn = Next(t, j), fnClose = Match(t, Next(t, fn));
                    t.Insert(fnClose + 1, new(TokenKind.Punct, ")"));
                    t.Insert(fn, new(TokenKind.Punct, "("));
                }
            if (collate >= 0) t[Next(t, collate)] = new(TokenKind.Word, "NOCASE");
            else if (t[typeAt].Kind is TokenKind.Word or TokenKind.QIdent && CharTypes.Contains(t[typeAt].Text.Trim('[', ']')) && !t[typeAt].Text.Contains("binary", StringComparison.OrdinalIgnoreCase))
                t.Insert(typeEnd, new(TokenKind.Word, " COLLATE NOCASE "));
        }
        // a table-level PRIMARY KEY on the IDENTITY column alone is already said by the column
        if (identity == null) return;
        close = Match(t, open);
        for (int j = open + 1; j < close; j++)
        {
            if (!t[j].Is("primary")) continue;
            int p = Next(t, Next(t, j));
            if (!At(t, p, "(")) continue;
            int pc = Match(t, p);
            string keys = Join(t, p + 1, pc).Replace("[", "").Replace("]", "").Replace("\"", "");
            if (keys.Contains(',') || !keys.Split(' ')[0].Equals(identity, StringComparison.OrdinalIgnoreCase)) continue;
            int start = j;
            int before = Prev(t, j);
            if (At(t, Prev(t, before), "constraint")) start = Prev(t, before);
            int comma = Prev(t, start);
            if (!t[comma].Is(",")) break;
            t.RemoveRange(comma, pc - comma + 1);
            break;
        }
    }

    static bool IsJoinWord(Tok w) =>
        w.Is("inner") || w.Is("left") || w.Is("right") || w.Is("full") || w.Is("outer") || w.Is("cross") || w.Is("join")
        || w.Is("on") || w.Is("where") || w.Is("group") || w.Is("order") || w.Is("set");

    static bool StatementStart(List<Tok> t, int i)
    {
        int p = Prev(t, i);
        return p < 0 || !(t[p].Is("on") || t[p].Is("of") || t[p].Is("for") || t[p].Is("before") || t[p].Is("after") || t[p].Is("instead") || t[p].Is("or"));
    }

    /// <summary>End of the statement starting at i: a ";" or a closing parenthesis at its depth,
    /// or the next INSERT/UPDATE/DELETE/SELECT at its depth (T-SQL needs no ";").</summary>
    static int StatementEnd(List<Tok> t, int i)
    {
        int depth = 0, j = Next(t, i);
        for (; j < t.Count; j++)
        {
            if (t[j].Is("(")) depth++;
            else if (t[j].Is(")") && --depth < 0) break;
            else if (depth == 0 && (t[j].Is(";") || t[j].Is("insert") || t[j].Is("update") || t[j].Is("delete") || (t[j].Is("select") && !At(t, Prev(t, j), "union") && !At(t, Prev(t, j), "all")))) break;
        }
        return j;
    }

    /// <summary>Index of the first depth-0 keyword word between from and to, or to.</summary>
    static int Find(List<Tok> t, int from, int to, params string[] words)
    {
        for (int j = from, depth = 0; j < to; j++)
        {
            if (t[j].Is("(")) depth++; else if (t[j].Is(")")) depth--;
            else if (depth == 0 && words.Any(w => t[j].Is(w))) return j;
        }
        return to;
    }

    /// <summary>DELETE x FROM t x JOIN .. WHERE w -> DELETE FROM t WHERE rowid IN (SELECT x.rowid FROM t x JOIN .. WHERE w).</summary>
    static void DeleteFrom(List<Tok> t, int del, int target)
    {
        string x = t[target].Text;
        int from = Next(t, target), end = StatementEnd(t, del);
        string table = x;
        for (int j = from, depth = 0; j < end; j++)              // FROM/JOIN table [AS] alias: the one named x
        {
            if (t[j].Is("(")) depth++; else if (t[j].Is(")")) depth--;
            if (depth != 0 || !(t[j].Is("from") || t[j].Is("join"))) continue;
            int tb = Next(t, j), al = At(t, Next(t, tb), "as") ? Next(t, Next(t, tb)) : Next(t, tb);
            bool hasAlias = al < end && t[al].Kind is TokenKind.Word or TokenKind.QIdent && !IsJoinWord(t[al]);
            if (hasAlias ? t[al].Text.Equals(x, StringComparison.OrdinalIgnoreCase) : t[tb].Text.Equals(x, StringComparison.OrdinalIgnoreCase))
            { table = t[tb].Text; break; }
        }
        t.Insert(end, new(TokenKind.Punct, ")"));
        t.RemoveRange(del, from - del);
        t.InsertRange(del, Lex($"DELETE FROM {table} WHERE rowid IN (SELECT {x}.rowid "));
    }

    /// <summary>UPDATE x SET x.c = .. FROM t x, u WHERE .. -> UPDATE t AS x SET c = .. FROM u WHERE ..
    /// (SQLite takes no qualified column in SET, and the target is not repeated in its FROM).</summary>
    static void UpdateFrom(List<Tok> t, int upd)
    {
        int target = Next(t, upd), set = Next(t, target);
        if (!At(t, set, "set")) return;
        int end = StatementEnd(t, upd);
        int from = Find(t, set, end, "from");
        int where = Find(t, from, end, "where");
        if (from < end)
        {
            string x = t[target].Text;
            // FROM items split on commas at depth 0; the one named or aliased x is the target
            var items = new List<(int a, int b)>();
            for (int j = from + 1, a = from + 1, depth = 0; j <= where; j++)
            {
                if (j < where && t[j].Is("(")) depth++; else if (j < where && t[j].Is(")")) depth--;
                else if (j == where || depth == 0 && t[j].Is(",")) { items.Add((a, j)); a = j + 1; }
            }
            foreach (var (a, b) in items)
            {
                var words = t.Skip(a).Take(b - a).Where(w => w.Kind != TokenKind.Ws && !w.Is("as")).ToList();
                if (words.Count == 0 || words.Count > 2 || words.Any(w => w.Kind is not (TokenKind.Word or TokenKind.QIdent))) continue;
                if (!words.Any(w => w.Text.Equals(x, StringComparison.OrdinalIgnoreCase))) continue;
                string table = words[0].Text, alias = words[^1].Text;
                if (items.Count == 1) t.RemoveRange(from, where - from);                 // FROM had only the target
                else if (b < where) { t.RemoveRange(a, b - a + 1); t.Insert(a, new(TokenKind.Ws, " ")); } // "t x," (and its comma)
                else t.RemoveRange(a - 1, b - a + 1);                                     // ", t x" at the end
                t[target] = new(TokenKind.Word, table + " AS " + alias);
                break;
            }
        }
        // SET x.c = .., y.d = .. -> SET c = .., d = ..
        for (int j = Next(t, set), depth = 0; j < t.Count && !(depth == 0 && (t[j].Is("from") || t[j].Is("where") || t[j].Is(";"))); j++)
        {
            if (t[j].Is("(")) depth++; else if (t[j].Is(")") && --depth < 0) break;
            bool first = j == Next(t, set) || (depth == 0 && At(t, Prev(t, j), ","));
            if (first && At(t, j + 1, ".") && t[j].Kind is TokenKind.Word or TokenKind.QIdent && At(t, Next(t, j + 2), "=")) t.RemoveRange(j, 2);
        }
    }

    static bool IsConstraintWord(Tok t) =>
        t.Is("not") || t.Is("null") || t.Is("primary") || t.Is("identity") || t.Is("default") || t.Is("collate")
        || t.Is("unique") || t.Is("check") || t.Is("references") || t.Is("constraint");

    /// <summary>T-SQL "+" on strings is SQLite "||": a chain of "+" with a string literal, a text
    /// CONVERT/CAST or a text function among its operands becomes a chain of "||".</summary>
    static void Concatenation(List<Tok> t)
    {
        var plus = new List<int>();
        for (int i = 0; i < t.Count; i++) if (t[i].Is("+")) plus.Add(i);
        if (plus.Count == 0) return;
        var textual = new bool[plus.Count];
        var rightEnd = new int[plus.Count];
        var leftStart = new int[plus.Count];
        for (int k = 0; k < plus.Count; k++)
        {
            int i = plus[k];
            // left operand
            int l = Prev(t, i), ls = l;
            if (l >= 0 && t[l].Is(")")) { ls = Match(t, l, -1); int f = Prev(t, ls); if (f >= 0 && t[f].Kind == TokenKind.Word) ls = f; }
            while (At(t, ls - 1, ".") && ls - 2 >= 0) ls -= 2;
            // right operand
            int r = Next(t, i), re = r;
            while (At(t, re + 1, ".") && re + 2 < t.Count) re += 2;
            if (re < t.Count && t[re].Kind == TokenKind.Word && At(t, Next(t, re), "(")) re = Match(t, Next(t, re));
            else if (At(t, re, "(")) re = Match(t, re);
            leftStart[k] = ls; rightEnd[k] = re;
            textual[k] = IsText(t, ls) || IsText(t, r);
        }
        for (bool changed = true; changed;)   // spread along chains a + b + c
        {
            changed = false;
            for (int k = 0; k + 1 < plus.Count; k++)
                if (textual[k] != textual[k + 1] && Next(t, rightEnd[k]) == plus[k + 1]) { textual[k] = textual[k + 1] = true; changed = true; }
        }
        for (int k = 0; k < plus.Count; k++) if (textual[k]) t[plus[k]] = new(TokenKind.Punct, "||");
    }

    static bool IsText(List<Tok> t, int i)
    {
        if (i < 0 || i >= t.Count) return false;
        if (t[i].Kind == TokenKind.Str) return true;
        if (t[i].Kind != TokenKind.Word || !At(t, Next(t, i), "(")) return false;
        if (TextFunctions.Contains(t[i].Text)) return true;
        int arg = Next(t, Next(t, i));
        return t[i].Is("convert") && arg < t.Count && t[arg].Kind == TokenKind.Str && CharTypes.Contains(ParseType(t[arg].Text.Trim('\'')).name);
    }
}
