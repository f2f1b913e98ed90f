// Stand-in for SQL Server: a bridge that lets the served System.Data.SQLite.EF6 1.0.115.5 provider
// run on the served, managed-only System.Data.SQLite 2.0.4, and gives SQLite the functions that only
// the provider's own 1.0 native library defined, and SQL Server's GETDATE for the code's own
// T-SQL (see SqlServerSyntaxInterceptor) with its SqlClient parameters. Everything else is the provider's own work.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace RenraLix.Stubs
{
    /// <summary>
    /// EF6 provider services registered for the SQLite invariant names. It builds the provider's
    /// manifest without the constructor that calls a member 2.0.4 lacks, and hands every other call
    /// to the provider's SQLiteProviderServices.Instance.
    /// </summary>
    public sealed class SQLiteProviderBridge : DbProviderServices
    {
        public static readonly SQLiteProviderBridge Instance = new SQLiteProviderBridge();

        private static readonly Assembly Provider = typeof(System.Data.SQLite.EF6.SQLiteProviderFactory).Assembly;
        private static readonly DbProviderServices Inner = (DbProviderServices)Provider
            .GetType("System.Data.SQLite.EF6.SQLiteProviderServices")
            .GetField("Instance", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .GetValue(null);
        private static readonly Lazy<DbProviderManifest> Manifest = new Lazy<DbProviderManifest>(CreateManifest);

        static SQLiteProviderBridge()
        {
            System.Data.Entity.Infrastructure.Interception.DbInterception.Add(new SqlServerSyntaxInterceptor());
            SQLiteConnection.Changed += (sender, e) =>
            {
                if (e.EventType == SQLiteConnectionEventType.Opened && sender is SQLiteConnection connection)
                    SQLiteFunctions.Bind(connection);
            };
        }

        private static DbProviderManifest CreateManifest()
        {
            Type type = Provider.GetType("System.Data.SQLite.EF6.SQLiteProviderManifest");
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            object manifest = FormatterServices.GetUninitializedObject(type);
            var reader = type.GetMethod("GetProviderManifest", all).Invoke(manifest, null);
            type.BaseType.GetConstructor(all, null, new[] { typeof(System.Xml.XmlReader) }, null).Invoke(manifest, new[] { reader });
            type.GetMethod("SetFromOptions", all).Invoke(manifest, new object[] { new SortedList<string, string>() });
            return (DbProviderManifest)manifest;
        }

        private static object Call(string name, Type[] types, params object[] args)
        {
            try
            {
                return Inner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, types, null).Invoke(Inner, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            commandTree = SQLiteApplyRewriter.Rewrite(commandTree);
            return (DbCommandDefinition)Call("CreateDbCommandDefinition", new[] { typeof(DbProviderManifest), typeof(DbCommandTree) }, providerManifest, commandTree);
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "ISO8601";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return Manifest.Value;
        }

        public override object GetService(Type type, object key)
        {
            if (type == typeof(Func<IDbExecutionStrategy>))
                return (Func<IDbExecutionStrategy>)(() => new SqlParameterStrategy());
            return Inner.GetService(type, key) ?? base.GetService(type, key);
        }
    }

    /// <summary>
    /// Runs each operation once, as EF's default strategy does. Before that it turns the
    /// SqlClient parameters that the code's own T-SQL passes to ExecuteSqlCommand/SqlQuery (held in
    /// the operation's captured argument array) into SQLite parameters, which SQLite's parameter
    /// collection requires.
    /// </summary>
    internal sealed class SqlParameterStrategy : IDbExecutionStrategy
    {
        public bool RetriesOnFailure => false;

        public void Execute(Action operation)
        {
            Convert(operation);
            operation();
        }

        public TResult Execute<TResult>(Func<TResult> operation)
        {
            Convert(operation);
            return operation();
        }

        public Task ExecuteAsync(Func<Task> operation, CancellationToken cancellationToken)
        {
            Convert(operation);
            return operation();
        }

        public Task<TResult> ExecuteAsync<TResult>(Func<Task<TResult>> operation, CancellationToken cancellationToken)
        {
            Convert(operation);
            return operation();
        }

        private static void Convert(Delegate operation)
        {
            if (operation.Target == null)
                return;
            foreach (FieldInfo field in operation.Target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!(field.GetValue(operation.Target) is object[] arguments))
                    continue;
                for (int i = 0; i < arguments.Length; i++)
                    if (arguments[i] is System.Data.SqlClient.SqlParameter p)
                        arguments[i] = new SQLiteParameter(p.ParameterName, p.Value ?? DBNull.Value) { Direction = p.Direction };
            }
        }
    }

    /// <summary>
    /// Functions that the provider's SQL names and that plain SQLite lacks.
    /// </summary>
    internal static class SQLiteFunctions
    {
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss.FFFFFFF";

        internal static void Bind(SQLiteConnection connection)
        {
            Scalar(connection, "last_rows_affected", 0, a => (long)connection.Changes);
            Scalar(connection, "CHARINDEX", 2, a => CharIndex(a, 1));
            Scalar(connection, "CHARINDEX", 3, a => CharIndex(a, a[2] is DBNull ? 1 : Convert.ToInt32(a[2])));
            Scalar(connection, "REVERSE", 1, a => a[0] is DBNull ? (object)DBNull.Value : Reverse(Convert.ToString(a[0])));
            connection.BindFunction(new SQLiteFunctionAttribute("BigCount", 1, FunctionType.Aggregate), new CountFunction());
            DateAdd(connection, "AddYears", (d, n) => d.AddYears(n));
            DateAdd(connection, "AddMonths", (d, n) => d.AddMonths(n));
            DateAdd(connection, "AddDays", (d, n) => d.AddDays(n));
            DateAdd(connection, "AddHours", (d, n) => d.AddHours(n));
            DateAdd(connection, "AddMinutes", (d, n) => d.AddMinutes(n));
            DateAdd(connection, "AddSeconds", (d, n) => d.AddSeconds(n));
            DateDiff(connection, "DiffYears", (a, b) => b.Year - a.Year);
            DateDiff(connection, "DiffMonths", (a, b) => (b.Year - a.Year) * 12 + b.Month - a.Month);
            DateDiff(connection, "DiffDays", (a, b) => (long)(b.Date - a.Date).TotalDays);
            DateDiff(connection, "DiffHours", (a, b) => (long)Math.Floor(b.Ticks / (double)TimeSpan.TicksPerHour) - (long)Math.Floor(a.Ticks / (double)TimeSpan.TicksPerHour));
            DateDiff(connection, "DiffMinutes", (a, b) => b.Ticks / TimeSpan.TicksPerMinute - a.Ticks / TimeSpan.TicksPerMinute);
            DateDiff(connection, "DiffSeconds", (a, b) => b.Ticks / TimeSpan.TicksPerSecond - a.Ticks / TimeSpan.TicksPerSecond);
            // GETDATE here returns the local time as text in DateFormat, whereas SQL Server's
            // GETDATE returns a datetime value.
            Scalar(connection, "GETDATE", 0, a => DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture));
            // TruncateTime returns the date at midnight as text in DateFormat, not as a date
            // value.
            Scalar(connection, "TruncateTime", 1, a => a[0] is DBNull ? (object)DBNull.Value : ToDate(a[0]).Date.ToString(DateFormat, CultureInfo.InvariantCulture));
        }

        private static object CharIndex(object[] a, int start)
        {
            if (a[0] is DBNull || a[1] is DBNull)
                return DBNull.Value;
            string needle = Convert.ToString(a[0]), hay = Convert.ToString(a[1]);
            int from = Math.Max(start, 1) - 1;
            if (from > hay.Length)
                return 0L;
            return (long)hay.IndexOf(needle, from, StringComparison.OrdinalIgnoreCase) + 1;
        }

        private static string Reverse(string text)
        {
            char[] chars = text.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }

        private static DateTime ToDate(object value)
        {
            return value is DateTime d ? d : DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        private static void DateAdd(SQLiteConnection connection, string name, Func<DateTime, int, DateTime> add)
        {
            Scalar(connection, name, 2, a => a[0] is DBNull || a[1] is DBNull ? (object)DBNull.Value
                : add(ToDate(a[0]), Convert.ToInt32(a[1])).ToString(DateFormat, CultureInfo.InvariantCulture));
        }

        private static void DateDiff(SQLiteConnection connection, string name, Func<DateTime, DateTime, long> diff)
        {
            Scalar(connection, name, 2, a => a[0] is DBNull || a[1] is DBNull ? (object)DBNull.Value : diff(ToDate(a[0]), ToDate(a[1])));
        }

        private static void Scalar(SQLiteConnection connection, string name, int arguments, Func<object[], object> body)
        {
            connection.BindFunction(new SQLiteFunctionAttribute(name, arguments, FunctionType.Scalar), new ScalarFunction(body));
        }

        private sealed class ScalarFunction : SQLiteFunction
        {
            private readonly Func<object[], object> body;

            internal ScalarFunction(Func<object[], object> body)
            {
                this.body = body;
            }

            public override object Invoke(object[] args)
            {
                return body(args);
            }
        }

        private sealed class CountFunction : SQLiteFunction
        {
            public override void Step(object[] args, int stepNumber, ref object contextData)
            {
                long count = contextData == null ? 0L : (long)contextData;
                contextData = args[0] is DBNull ? count : count + 1;
            }

            public override object Final(object contextData)
            {
                return contextData ?? 0L;
            }
        }
    }
}
