namespace ErpEntityLibrary
{
    /// <summary>
    /// The connection every Erp_EntitiyEntities opens: by default the "Erp_EntitiyEntities" entry
    /// of the application's configuration (Web.config, or the tests' app.config).
    /// </summary>
    public static class Baglanti
    {
        public static string ConnectionString { get; set; } = "name=Erp_EntitiyEntities";
    }
}
