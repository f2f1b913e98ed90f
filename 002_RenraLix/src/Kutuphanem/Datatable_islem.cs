using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;

namespace Kutuphanem
{
    /// <summary>
    /// The SQL connection that the next Datatable_islem call uses.
    /// </summary>
    public static class mytype
    {
        public static string SqlBaglanti { get; private set; }

        public static void sqlbaglantiayarla(string baglanti)
        {
            SqlBaglanti = baglanti;
        }
    }

    /// <summary>
    /// Fills DataTables from SQL commands on the connection set by mytype.
    /// </summary>
    public static class Datatable_islem
    {
        /// <summary>
        /// Runs the command's text with its parameters on mytype's connection, through the ADO.NET
        /// provider that the "Erp_EntitiyEntities" entry names, and loads the rows into the table
        /// (emptied first when temizle is true).
        /// </summary>
        public static void data_tablo_doldur_sql_d_source_met_Command_Nesne(DataTable tablo, SqlCommand komut, bool temizle)
        {
            if (temizle)
                tablo.Clear();
            DbProviderFactory factory = SaglayiciGetir();
            using (DbConnection baglanti = factory.CreateConnection())
            {
                baglanti.ConnectionString = mytype.SqlBaglanti;
                baglanti.Open();
                using (DbCommand sorgu = baglanti.CreateCommand())
                {
                    sorgu.CommandText = komut.CommandText;
                    foreach (SqlParameter p in komut.Parameters)
                    {
                        DbParameter parametre = sorgu.CreateParameter();
                        parametre.ParameterName = p.ParameterName;
                        parametre.Value = p.Value;
                        sorgu.Parameters.Add(parametre);
                    }
                    using (DbDataReader okuyucu = sorgu.ExecuteReader())
                        tablo.Load(okuyucu);
                }
            }
        }

        private static DbProviderFactory SaglayiciGetir()
        {
            var entry = ConfigurationManager.ConnectionStrings["Erp_EntitiyEntities"];
            string saglayici = entry?.ProviderName;
            if (entry != null && (string.IsNullOrEmpty(saglayici) || saglayici == "System.Data.EntityClient"))
                saglayici = new EntityConnectionStringBuilder(entry.ConnectionString).Provider;
            return DbProviderFactories.GetFactory(string.IsNullOrEmpty(saglayici) ? "System.Data.SqlClient" : saglayici);
        }
    }
}
