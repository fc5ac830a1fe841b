// Stand-in for SQL Server, handing on to MariaDB: turns the few T-SQL forms the app uses into MariaDB SQL.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    static class TSql
    {
        static readonly (Regex, string)[] Rules =
        {
            (new Regex(@"\bSET\s+(NOCOUNT|NO_BROWSETABLE|ANSI_NULLS|QUOTED_IDENTIFIER|ARITHABORT|XACT_ABORT)\s+(ON|OFF)\b\s*;?", RegexOptions.IgnoreCase), ""),
            (new Regex(@"\[dbo\]\.|\bdbo\.", RegexOptions.IgnoreCase), ""),
            (new Regex(@"\[([^\]]+)\]"), "`$1`"),
            (new Regex(@"\bISNULL\s*\(", RegexOptions.IgnoreCase), "IFNULL("),
            (new Regex(@"\bGETDATE\s*\(\s*\)", RegexOptions.IgnoreCase), "NOW()"),
            (new Regex(@"\bGETUTCDATE\s*\(\s*\)", RegexOptions.IgnoreCase), "UTC_TIMESTAMP()"),
            (new Regex(@"\bSCOPE_IDENTITY\s*\(\s*\)|@@IDENTITY\b", RegexOptions.IgnoreCase), "LAST_INSERT_ID()"),
            (new Regex(@"\bLEN\s*\(", RegexOptions.IgnoreCase), "CHAR_LENGTH("),
            (new Regex(@"\bBEGIN\s+TRAN(SACTION)?\b", RegexOptions.IgnoreCase), "START TRANSACTION"),
            (new Regex(@"\b(COMMIT|ROLLBACK)\s+TRAN(SACTION)?\b", RegexOptions.IgnoreCase), "$1"),
        };
        static readonly Regex FmtOnly = new Regex(@"\bSET\s+FMTONLY\s+(ON|OFF)\b\s*;?", RegexOptions.IgnoreCase);
        static readonly Regex Literal = new Regex(@"'(?:[^']|'')*'");
        static readonly Regex Exec = new Regex(@"\bEXEC(?:UTE)?\s+([\w\.`]+)([^;\r\n]*)", RegexOptions.IgnoreCase);
        static readonly Regex Top = new Regex(@"^\s*SELECT\s+TOP\s*\(?\s*(\d+)\s*\)?\s", RegexOptions.IgnoreCase);
        // MariaDB has no table-valued functions: the app's ones are procedures, called as such.
        static readonly Regex TableFunction = new Regex(@"^\s*SELECT\s*\*\s*FROM\s+([\w`]+)\s*\(([^;]*)\)\s*;?\s*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Translates a batch. fmtOnly comes in as the session's SET FMTONLY state and goes out as the state after
        /// the batch; schemaOnly tells whether FMTONLY was on for this batch (send column metadata without rows).
        /// </summary>
        public static string Translate(string sql, ref bool fmtOnly, out bool schemaOnly)
        {
            // Take string literals out of the way so that the rules only see code.
            var literals = new List<string>();
            sql = Literal.Replace(sql, m => { literals.Add(m.Value); return "\u0001" + (literals.Count - 1) + "\u0002"; });

            bool on = fmtOnly, any = fmtOnly;
            sql = FmtOnly.Replace(sql, m => { on = m.Groups[1].Value.ToUpperInvariant() == "ON"; any |= on; return ""; });
            fmtOnly = on;
            schemaOnly = any;

            foreach (var (re, replacement) in Rules) sql = re.Replace(sql, replacement);
            sql = Exec.Replace(sql, m => "CALL " + m.Groups[1].Value + "(" + string.Join(", ",
                Split(m.Groups[2].Value).Select(a => Regex.Replace(Regex.Replace(a, @"^@\w+\s*=\s*", ""), @"\s+OUT(PUT)?$", "",
                    RegexOptions.IgnoreCase))) + ")");
            sql = TableFunction.Replace(sql, "CALL $1($2)");
            var top = Top.Match(sql);
            if (top.Success && sql.TrimEnd().TrimEnd(';').IndexOf(';') < 0)
                sql = "SELECT " + sql.Substring(top.Length).TrimEnd().TrimEnd(';') + " LIMIT " + top.Groups[1].Value;

            return Regex.Replace(sql, "\u0001(\\d+)\u0002", m => literals[int.Parse(m.Groups[1].Value)]);
        }

        // Splits EXEC arguments at top-level commas.
        static IEnumerable<string> Split(string args)
        {
            int depth = 0, start = 0;
            var parts = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == '(') depth++;
                else if (args[i] == ')') depth--;
                else if (args[i] == ',' && depth == 0) { parts.Add(args.Substring(start, i - start)); start = i + 1; }
            }
            parts.Add(args.Substring(start));
            return parts.Select(p => p.Trim()).Where(p => p.Length > 0);
        }

        /// <summary>A procedure name from an RPC: "dbo.x", "[dbo].[x]", "db.dbo.x" become "x".</summary>
        public static string ProcName(string name)
        {
            name = name.Replace("[", "").Replace("]", "").Trim();
            int dot = name.LastIndexOf('.');
            return dot >= 0 ? name.Substring(dot + 1) : name;
        }

        /// <summary>"use [db]" -> db, or null when the batch is something else.</summary>
        public static string UseDatabase(string sql)
        {
            var m = Regex.Match(sql, @"^\s*use\s+\[?([^\]\s;]+)\]?\s*;?\s*$", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value : null;
        }
    }
}
