namespace DevExpressFunctions
{
    /// <summary>
    /// Holds the SQL connection string of the current request's company, for the data sources of
    /// the reports.
    /// </summary>
    public static class DevExpressSqlContext
    {
        public static string SqlConnectionString { get; private set; }

        public static void SetSqlConnectionString(string connectionString)
        {
            SqlConnectionString = connectionString;
        }
    }
}
