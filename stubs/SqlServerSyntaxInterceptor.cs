// Part of the SQL Server stand-in: the code's own T-SQL (Database.SqlQuery / ExecuteSqlCommand) names
// SQL Server syntax that SQLite lacks. This EF command interceptor rewrites that syntax before the
// command runs, so the given SQL stays as it is: the dbo. schema is dropped, SELECT TOP (n) becomes a
// LIMIT, a select-list column written "Alias = (SELECT ...)" becomes "(SELECT ...) AS Alias", and
// ISNULL(a, b), a keyword in SQLite, becomes its IFNULL. "IF COL_LENGTH('T','C') IS NULL BEGIN s END"
// runs s only when table T lacks column C. GETDATE is a function SQLiteFunctions binds.
using System.Data.Common;
using System.Data.Entity.Infrastructure.Interception;
using System.Text;
using System.Text.RegularExpressions;

namespace RenraLix.Stubs
{
    internal sealed class SqlServerSyntaxInterceptor : IDbCommandInterceptor
    {
        private static readonly Regex Schema = new Regex(@"\bdbo\.", RegexOptions.IgnoreCase);
        private static readonly Regex Top = new Regex(@"^(\s*SELECT\s+)TOP\s*(?:\((?<n>[^)]+)\)|(?<n>\d+))", RegexOptions.IgnoreCase);
        private static readonly Regex IsNull = new Regex(@"\bISNULL\s*\(", RegexOptions.IgnoreCase);
        private static readonly Regex ColumnMissing = new Regex(@"^\s*IF\s+COL_LENGTH\(\s*'(?:dbo\.)?(?<table>\w+)'\s*,\s*'(?<column>\w+)'\s*\)\s+IS\s+NULL\s+BEGIN\s+(?<body>.*?);?\s*END\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex AliasedSubquery = new Regex(@"(?<=[,\s])(?<alias>\w+)\s*=\s*(?=\(\s*SELECT\b)", RegexOptions.IgnoreCase);

        internal static string Rewrite(string sql)
        {
            sql = Schema.Replace(sql, "");
            sql = IsNull.Replace(sql, "IFNULL(");
            var top = Top.Match(sql);
            if (top.Success)
                sql = top.Groups[1].Value + sql.Substring(top.Length).TrimEnd().TrimEnd(';') + " LIMIT " + top.Groups["n"].Value.Trim();
            Match alias;
            while ((alias = AliasedSubquery.Match(sql)).Success)
            {
                int open = alias.Index + alias.Length, depth = 0, close = open;
                for (; close < sql.Length; close++)
                {
                    if (sql[close] == '(') depth++;
                    else if (sql[close] == ')' && --depth == 0) break;
                }
                var text = new StringBuilder(sql);
                text.Insert(close + 1, " AS " + alias.Groups["alias"].Value);
                text.Remove(alias.Index, alias.Length);
                sql = text.ToString();
            }
            return sql;
        }

        private static void Apply(DbCommand command)
        {
            var conditional = ColumnMissing.Match(command.CommandText);
            if (conditional.Success)
            {
                bool exists;
                using (var probe = command.Connection.CreateCommand())
                {
                    probe.Transaction = command.Transaction;
                    probe.CommandText = "SELECT COUNT(*) FROM pragma_table_info(@table) WHERE name = @column COLLATE NOCASE";
                    var table = probe.CreateParameter();
                    table.ParameterName = "@table";
                    table.Value = conditional.Groups["table"].Value;
                    var column = probe.CreateParameter();
                    column.ParameterName = "@column";
                    column.Value = conditional.Groups["column"].Value;
                    probe.Parameters.Add(table);
                    probe.Parameters.Add(column);
                    exists = System.Convert.ToInt64(probe.ExecuteScalar()) > 0;
                }
                command.CommandText = exists ? "SELECT 0" : conditional.Groups["body"].Value;
            }
            command.CommandText = Rewrite(command.CommandText);
        }

        public void NonQueryExecuting(DbCommand command, DbCommandInterceptionContext<int> interceptionContext) => Apply(command);
        public void NonQueryExecuted(DbCommand command, DbCommandInterceptionContext<int> interceptionContext) { }
        public void ReaderExecuting(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext) => Apply(command);
        public void ReaderExecuted(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext) { }
        public void ScalarExecuting(DbCommand command, DbCommandInterceptionContext<object> interceptionContext) => Apply(command);
        public void ScalarExecuted(DbCommand command, DbCommandInterceptionContext<object> interceptionContext) { }
    }
}
