// Stand-in for the FarPoint Spread grid control's formula engine, which cannot be had here. It
// keeps only what this application uses of it: a cell's Formula (A1 cell references, ranges such
// as SUM(E1:E5), custom names, the usual arithmetic, comparison and text operators and the common
// worksheet functions), worked out when the cell's Value is read. Unknown names give "#NAME?",
// references outside the sheet "#REF!", as the application's formula check expects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace FarPoint.Web.Spread
{
    /// <summary>An error value such as #NAME? or #REF!; the cell's Value gives its text.</summary>
    internal sealed class SpreadFormulaError
    {
        public static readonly SpreadFormulaError Name = new SpreadFormulaError("#NAME?");
        public static readonly SpreadFormulaError Ref = new SpreadFormulaError("#REF!");
        public static readonly SpreadFormulaError Value = new SpreadFormulaError("#VALUE!");
        public static readonly SpreadFormulaError Div0 = new SpreadFormulaError("#DIV/0!");
        public static readonly SpreadFormulaError Num = new SpreadFormulaError("#NUM!");
        public readonly string Text;
        private SpreadFormulaError(string text) { Text = text; }
        public override string ToString() { return Text; }
    }

    internal static class SpreadFormula
    {
        private static readonly Regex A1 = new Regex(@"^\$?([A-Za-z]{1,3})\$?([0-9]{1,7})$", RegexOptions.Compiled);

        // ---- parse ----

        public static Node Parse(string text)
        {
            Parser p = new Parser(Tokenize(text));
            Node n = p.Comparison();
            if (p.Peek != null) throw new FormatException("Unexpected '" + p.Peek.Text + "' in formula.");
            return n;
        }

        private sealed class Token
        {
            public char Kind; // n number, s string, i identifier, o operator
            public string Text;
        }

        private static List<Token> Tokenize(string s)
        {
            List<Token> list = new List<Token>();
            int i = 0;
            while (i < s.Length)
            {
                char ch = s[i];
                if (char.IsWhiteSpace(ch)) { i++; continue; }
                int start = i;
                if (char.IsDigit(ch) || (ch == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
                {
                    while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < s.Length && (s[i] == 'e' || s[i] == 'E') && i + 1 < s.Length
                        && (char.IsDigit(s[i + 1]) || ((s[i + 1] == '+' || s[i + 1] == '-') && i + 2 < s.Length && char.IsDigit(s[i + 2]))))
                    {
                        i += 2;
                        while (i < s.Length && char.IsDigit(s[i])) i++;
                    }
                    list.Add(new Token { Kind = 'n', Text = s.Substring(start, i - start) });
                }
                else if (ch == '"')
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    i++;
                    while (true)
                    {
                        if (i >= s.Length) throw new FormatException("Unterminated text in formula.");
                        if (s[i] == '"')
                        {
                            if (i + 1 < s.Length && s[i + 1] == '"') { sb.Append('"'); i += 2; continue; }
                            i++;
                            break;
                        }
                        sb.Append(s[i++]);
                    }
                    list.Add(new Token { Kind = 's', Text = sb.ToString() });
                }
                else if (char.IsLetter(ch) || ch == '_' || ch == '$')
                {
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '$' || s[i] == '.')) i++;
                    list.Add(new Token { Kind = 'i', Text = s.Substring(start, i - start) });
                }
                else
                {
                    string two = i + 1 < s.Length ? s.Substring(i, 2) : null;
                    if (two == "<>" || two == "<=" || two == ">=") { list.Add(new Token { Kind = 'o', Text = two }); i += 2; }
                    else if ("+-*/^&=<>(),:%".IndexOf(ch) >= 0) { list.Add(new Token { Kind = 'o', Text = ch.ToString() }); i++; }
                    else throw new FormatException("Unexpected '" + ch + "' in formula.");
                }
            }
            return list;
        }

        private sealed class Parser
        {
            private readonly List<Token> tokens;
            private int pos;
            public Parser(List<Token> tokens) { this.tokens = tokens; }
            public Token Peek { get { return pos < tokens.Count ? tokens[pos] : null; } }
            private bool IsOp(string op) { return Peek != null && Peek.Kind == 'o' && Peek.Text == op; }
            private void Expect(string op)
            {
                if (!IsOp(op)) throw new FormatException("'" + op + "' expected in formula.");
                pos++;
            }

            public Node Comparison()
            {
                Node n = Concat();
                while (IsOp("=") || IsOp("<>") || IsOp("<") || IsOp(">") || IsOp("<=") || IsOp(">="))
                {
                    string op = tokens[pos++].Text;
                    n = new Binary(op, n, Concat());
                }
                return n;
            }

            private Node Concat()
            {
                Node n = Additive();
                while (IsOp("&")) { pos++; n = new Binary("&", n, Additive()); }
                return n;
            }

            private Node Additive()
            {
                Node n = Multiplicative();
                while (IsOp("+") || IsOp("-")) { string op = tokens[pos++].Text; n = new Binary(op, n, Multiplicative()); }
                return n;
            }

            private Node Multiplicative()
            {
                Node n = Power();
                while (IsOp("*") || IsOp("/")) { string op = tokens[pos++].Text; n = new Binary(op, n, Power()); }
                return n;
            }

            private Node Power()
            {
                Node n = Unary();
                while (IsOp("^")) { pos++; n = new Binary("^", n, Unary()); }
                return n;
            }

            private Node Unary()
            {
                if (IsOp("-")) { pos++; return new Binary("-", new Const(0.0), Unary()); }
                if (IsOp("+")) { pos++; return Unary(); }
                Node n = Primary();
                while (IsOp("%")) { pos++; n = new Binary("/", n, new Const(100.0)); }
                return n;
            }

            private Node Primary()
            {
                Token t = Peek;
                if (t == null) throw new FormatException("Formula ends too early.");
                pos++;
                if (t.Kind == 'n')
                    return new Const(double.Parse(t.Text, NumberStyles.Float, CultureInfo.InvariantCulture));
                if (t.Kind == 's') return new Const(t.Text);
                if (t.Kind == 'o' && t.Text == "(")
                {
                    Node inner = Comparison();
                    Expect(")");
                    return inner;
                }
                if (t.Kind != 'i') throw new FormatException("Unexpected '" + t.Text + "' in formula.");
                if (IsOp("("))
                {
                    pos++;
                    List<Node> args = new List<Node>();
                    if (!IsOp(")"))
                    {
                        while (true)
                        {
                            args.Add(IsOp(",") || IsOp(")") ? new Const(null) : Comparison());
                            if (IsOp(",")) { pos++; continue; }
                            break;
                        }
                    }
                    Expect(")");
                    return new Call(t.Text.ToUpperInvariant(), args);
                }
                if (IsOp(":"))
                {
                    pos++;
                    Token t2 = Peek;
                    int r1, c1, r2, c2;
                    if (t2 == null || t2.Kind != 'i' || !TryA1(t.Text, out r1, out c1) || !TryA1(t2.Text, out r2, out c2))
                        throw new FormatException("Bad range in formula.");
                    pos++;
                    return new RangeNode(Math.Min(r1, r2), Math.Min(c1, c2), Math.Max(r1, r2), Math.Max(c1, c2));
                }
                if (string.Equals(t.Text, "TRUE", StringComparison.OrdinalIgnoreCase)) return new Const(true);
                if (string.Equals(t.Text, "FALSE", StringComparison.OrdinalIgnoreCase)) return new Const(false);
                return new NameNode(t.Text);
            }
        }

        /// <summary>Reads an A1 reference ("E5", "$E$5") into a zero-based row and column.</summary>
        internal static bool TryA1(string text, out int row, out int column)
        {
            row = column = -1;
            Match m = A1.Match(text);
            if (!m.Success) return false;
            int c = 0;
            foreach (char ch in m.Groups[1].Value.ToUpperInvariant()) c = c * 26 + (ch - 'A' + 1);
            column = c - 1;
            row = int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) - 1;
            return row >= 0;
        }

        // ---- evaluate ----

        internal sealed class Context
        {
            public SheetView Sheet;
            public HashSet<string> Visiting = new HashSet<string>();
        }

        internal sealed class Range
        {
            public int R1, C1, R2, C2;
        }

        internal abstract class Node
        {
            public abstract object Eval(Context ctx);
        }

        private sealed class Const : Node
        {
            private readonly object value;
            public Const(object value) { this.value = value; }
            public override object Eval(Context ctx) { return value; }
        }

        private sealed class RangeNode : Node
        {
            private readonly Range range;
            public RangeNode(int r1, int c1, int r2, int c2) { range = new Range { R1 = r1, C1 = c1, R2 = r2, C2 = c2 }; }
            public override object Eval(Context ctx)
            {
                if (range.R2 >= ctx.Sheet.RowCount || range.C2 >= ctx.Sheet.ColumnCount) return SpreadFormulaError.Ref;
                return range;
            }
        }

        /// <summary>A custom name first, else an A1 cell reference, else #NAME?.</summary>
        private sealed class NameNode : Node
        {
            private readonly string name;
            public NameNode(string name) { this.name = name; }
            public override object Eval(Context ctx)
            {
                Node named;
                if (ctx.Sheet.CustomNames.TryGetValue(name, out named))
                {
                    string key = "name:" + name.ToUpperInvariant();
                    if (!ctx.Visiting.Add(key)) return 0.0;
                    try { return named.Eval(ctx); }
                    finally { ctx.Visiting.Remove(key); }
                }
                int r, c;
                if (!TryA1(name, out r, out c)) return SpreadFormulaError.Name;
                if (r >= ctx.Sheet.RowCount || c >= ctx.Sheet.ColumnCount) return SpreadFormulaError.Ref;
                return ctx.Sheet.ComputeValue(r, c, ctx);
            }
        }

        private sealed class Binary : Node
        {
            private readonly string op;
            private readonly Node a, b;
            public Binary(string op, Node a, Node b) { this.op = op; this.a = a; this.b = b; }

            public override object Eval(Context ctx)
            {
                object x = Scalar(a.Eval(ctx)), y = Scalar(b.Eval(ctx));
                if (x is SpreadFormulaError) return x;
                if (y is SpreadFormulaError) return y;
                if (op == "&") return ToText(x) + ToText(y);
                if (op.Length > 1 || op == "=" || op == "<" || op == ">")
                {
                    int cmp = Compare(x, y);
                    switch (op)
                    {
                        case "=": return cmp == 0;
                        case "<>": return cmp != 0;
                        case "<": return cmp < 0;
                        case ">": return cmp > 0;
                        case "<=": return cmp <= 0;
                        default: return cmp >= 0;
                    }
                }
                object nx = ToNumber(x), ny = ToNumber(y);
                if (nx is SpreadFormulaError) return nx;
                if (ny is SpreadFormulaError) return ny;
                double dx = (double)nx, dy = (double)ny;
                switch (op)
                {
                    case "+": return dx + dy;
                    case "-": return dx - dy;
                    case "*": return dx * dy;
                    case "/": return dy == 0 ? (object)SpreadFormulaError.Div0 : dx / dy;
                    default:
                        double p = Math.Pow(dx, dy);
                        return double.IsNaN(p) || double.IsInfinity(p) ? (object)SpreadFormulaError.Num : p;
                }
            }
        }

        private sealed class Call : Node
        {
            private readonly string name;
            private readonly List<Node> args;
            public Call(string name, List<Node> args) { this.name = name; this.args = args; }

            public override object Eval(Context ctx)
            {
                if (name == "IF")
                {
                    if (args.Count < 2 || args.Count > 3) return SpreadFormulaError.Value;
                    object cond = ToBool(Scalar(args[0].Eval(ctx)));
                    if (cond is SpreadFormulaError) return cond;
                    if ((bool)cond) return args[1].Eval(ctx);
                    return args.Count == 3 ? args[2].Eval(ctx) : false;
                }
                if (name == "IFERROR")
                {
                    if (args.Count != 2) return SpreadFormulaError.Value;
                    object v = Scalar(args[0].Eval(ctx));
                    return v is SpreadFormulaError ? args[1].Eval(ctx) : v;
                }
                List<object> values = new List<object>();
                foreach (Node n in args) values.Add(n.Eval(ctx));
                switch (name)
                {
                    case "SUM":
                    case "AVERAGE":
                    case "MIN":
                    case "MAX":
                    case "COUNT":
                        return Aggregate(ctx, values);
                    case "AND":
                    case "OR":
                        {
                            bool all = true, any = false;
                            foreach (object v in Flatten(ctx, values, false))
                            {
                                object bv = ToBool(v);
                                if (bv is SpreadFormulaError) return bv;
                                all &= (bool)bv;
                                any |= (bool)bv;
                            }
                            return name == "AND" ? all : any;
                        }
                    case "NOT":
                        {
                            if (values.Count != 1) return SpreadFormulaError.Value;
                            object bv = ToBool(Scalar(values[0]));
                            return bv is SpreadFormulaError ? bv : !(bool)bv;
                        }
                }
                double[] d = new double[values.Count];
                for (int i = 0; i < values.Count; i++)
                {
                    object nv = ToNumber(Scalar(values[i]));
                    if (nv is SpreadFormulaError) return nv;
                    d[i] = (double)nv;
                }
                switch (name)
                {
                    case "ROUND": return d.Length == 2 ? RoundTo(d[0], (int)d[1], 'n') : (object)SpreadFormulaError.Value;
                    case "ROUNDUP": return d.Length == 2 ? RoundTo(d[0], (int)d[1], 'u') : (object)SpreadFormulaError.Value;
                    case "ROUNDDOWN": return d.Length == 2 ? RoundTo(d[0], (int)d[1], 'd') : (object)SpreadFormulaError.Value;
                    case "TRUNC": return d.Length == 1 || d.Length == 2 ? RoundTo(d[0], d.Length == 2 ? (int)d[1] : 0, 'd') : (object)SpreadFormulaError.Value;
                    case "INT": return d.Length == 1 ? Math.Floor(d[0]) : (object)SpreadFormulaError.Value;
                    case "ABS": return d.Length == 1 ? Math.Abs(d[0]) : (object)SpreadFormulaError.Value;
                    case "SQRT": return d.Length != 1 ? SpreadFormulaError.Value : d[0] < 0 ? (object)SpreadFormulaError.Num : Math.Sqrt(d[0]);
                    case "POWER": return d.Length == 2 ? Math.Pow(d[0], d[1]) : (object)SpreadFormulaError.Value;
                    case "MOD":
                        if (d.Length != 2) return SpreadFormulaError.Value;
                        if (d[1] == 0) return SpreadFormulaError.Div0;
                        return d[0] - d[1] * Math.Floor(d[0] / d[1]);
                    case "CEILING":
                    case "FLOOR":
                        {
                            if (d.Length < 1 || d.Length > 2) return SpreadFormulaError.Value;
                            double sig = d.Length == 2 ? d[1] : 1;
                            if (sig == 0) return 0.0;
                            double q = d[0] / sig;
                            return (name == "CEILING" ? Math.Ceiling(q) : Math.Floor(q)) * sig;
                        }
                }
                // Any function not handled above gives #NAME? in this stub, unlike the Spread
                // formula engine, which provides a large library of worksheet functions; a formula
                // using, for example, VLOOKUP or CONCATENATE works there but gives #NAME? here.
                return SpreadFormulaError.Name;
            }

            private object Aggregate(Context ctx, List<object> values)
            {
                double sum = 0, min = double.MaxValue, max = double.MinValue;
                int count = 0;
                foreach (object v in Flatten(ctx, values, true))
                {
                    object nv = ToNumber(v);
                    if (nv is SpreadFormulaError) return nv;
                    double dv = (double)nv;
                    sum += dv;
                    min = Math.Min(min, dv);
                    max = Math.Max(max, dv);
                    count++;
                }
                switch (name)
                {
                    case "SUM": return sum;
                    case "COUNT": return (double)count;
                    case "AVERAGE": return count == 0 ? (object)SpreadFormulaError.Div0 : sum / count;
                    case "MIN": return count == 0 ? 0.0 : min;
                    default: return count == 0 ? 0.0 : max;
                }
            }
        }

        /// <summary>
        /// The arguments with ranges opened up. Inside a range only numbers count for the
        /// number functions (numbersOnly), as in a worksheet; text and empty cells are skipped.
        /// </summary>
        private static IEnumerable<object> Flatten(Context ctx, List<object> values, bool numbersOnly)
        {
            foreach (object v in values)
            {
                Range rg = v as Range;
                if (rg == null)
                {
                    if (v != null) yield return v;
                    continue;
                }
                for (int r = rg.R1; r <= rg.R2; r++)
                    for (int c = rg.C1; c <= rg.C2; c++)
                    {
                        object cv = ctx.Sheet.ComputeValue(r, c, ctx);
                        if (cv == null) continue;
                        if (cv is SpreadFormulaError) { yield return cv; continue; }
                        if (numbersOnly && !IsNumber(cv)) continue;
                        if (!numbersOnly && cv is string) continue;
                        yield return cv;
                    }
            }
        }

        private static object Scalar(object v)
        {
            return v is Range ? SpreadFormulaError.Value : v;
        }

        private static bool IsNumber(object v)
        {
            return v is double || v is int || v is long || v is decimal || v is float || v is short || v is byte
                || v is uint || v is ulong || v is ushort || v is sbyte;
        }

        internal static object ToNumber(object v)
        {
            if (v == null || v is DBNull) return 0.0;
            if (v is SpreadFormulaError) return v;
            if (v is bool) return (bool)v ? 1.0 : 0.0;
            if (IsNumber(v)) return Convert.ToDouble(v, CultureInfo.InvariantCulture);
            if (v is DateTime) return ((DateTime)v).ToOADate();
            string s = Convert.ToString(v, CultureInfo.InvariantCulture).Trim();
            if (s.Length == 0) return 0.0;
            double d;
            if (double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out d)) return d;
            return SpreadFormulaError.Value;
        }

        private static object ToBool(object v)
        {
            if (v is SpreadFormulaError) return v;
            if (v is bool) return v;
            if (v is string)
            {
                if (string.Equals((string)v, "TRUE", StringComparison.OrdinalIgnoreCase)) return true;
                if (string.Equals((string)v, "FALSE", StringComparison.OrdinalIgnoreCase)) return false;
            }
            object n = ToNumber(v);
            return n is SpreadFormulaError ? n : (object)((double)n != 0);
        }

        private static string ToText(object v)
        {
            if (v == null) return "";
            if (v is bool) return (bool)v ? "TRUE" : "FALSE";
            if (v is double) return ((double)v).ToString("R", CultureInfo.InvariantCulture);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        /// <summary>Numbers (and empty cells) before text before TRUE/FALSE; text compares without case.</summary>
        private static int Compare(object x, object y)
        {
            object nx = ToNumber(x), ny = ToNumber(y);
            bool xn = !(x is bool) && !(nx is SpreadFormulaError), yn = !(y is bool) && !(ny is SpreadFormulaError);
            if (xn && yn) return ((double)nx).CompareTo((double)ny);
            int rx = x is bool ? 2 : xn ? 0 : 1, ry = y is bool ? 2 : yn ? 0 : 1;
            if (rx != ry) return rx.CompareTo(ry);
            if (rx == 2) return ((bool)x).CompareTo((bool)y);
            return string.Compare(ToText(x), ToText(y), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Rounds to digits places: 'n' half away from zero, 'u' away from zero, 'd' toward zero.</summary>
        private static object RoundTo(double x, int digits, char mode)
        {
            try
            {
                decimal m = (decimal)x;
                decimal scale = 1;
                for (int i = 0; i < Math.Abs(digits); i++) scale *= 10;
                decimal v = digits >= 0 ? m * scale : m / scale;
                if (mode == 'n') v = Math.Round(v, MidpointRounding.AwayFromZero);
                else if (mode == 'd') v = decimal.Truncate(v);
                else v = v < 0 ? -Math.Ceiling(-v) : Math.Ceiling(v);
                return (double)(digits >= 0 ? v / scale : v * scale);
            }
            catch (OverflowException)
            {
                double scale = Math.Pow(10, digits), v = x * scale;
                if (mode == 'n') v = Math.Round(v, MidpointRounding.AwayFromZero);
                else if (mode == 'd') v = Math.Truncate(v);
                else v = v < 0 ? -Math.Ceiling(-v) : Math.Ceiling(v);
                return v / scale;
            }
        }
    }
}
