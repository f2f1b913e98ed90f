/*
 * Lists, saves and deletes delivery customers in RestaurantPaketMusterileri. Entity tracking
 * handles the text fields, and raw SQL handles the OnlineMusteri flag. List and Save run the
 * column check first, so the flag exists before they read or write it; Delete does not run it.
 * Save commits the entity first so a new row gets its Id, then sets the flag by that Id in a
 * second statement. Delete refuses while any RestaurantAdisyonlar row references the customer.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using ErpEntityLibrary;

namespace RenraLix.Helpers
{
    /// <summary>
    /// Paket müşterileri için CRUD helper.
    /// Alanlar: Adi, Adres, Tel, VergiTcno, OnlineMusteri.
    /// OnlineMusteri kolonu eksikse otomatik ekler.
    /// </summary>
    public static class RestaurantPaketMusteriHelper
    {
        public sealed class PaketMusteriDto
        {
            public int Id { get; set; }
            public string Adi { get; set; }
            public string Adres { get; set; }
            public string Tel { get; set; }
            public string VergiTcno { get; set; }
            public bool OnlineMusteri { get; set; }
        }

        /// <summary>
        /// OnlineMusteri kolonu DB'de yoksa ekler (idempotent).
        /// </summary>
        public static void EnsureOnlineMusteriColumn(Erp_EntitiyEntities erp)
        {
            if (erp == null) return;
            // COL_LENGTH returns NULL only when the column is missing, so repeated calls do
            // nothing. DEFAULT(0) gives existing rows false, which lets a NOT NULL column be added
            // to a populated table.
            erp.Database.ExecuteSqlCommand(@"
IF COL_LENGTH('dbo.RestaurantPaketMusterileri','OnlineMusteri') IS NULL
BEGIN
    ALTER TABLE dbo.RestaurantPaketMusterileri ADD OnlineMusteri bit NOT NULL CONSTRAINT DF_RestaurantPaketMusterileri_OnlineMusteri DEFAULT(0);
END");
        }

        public static List<PaketMusteriDto> List(Erp_EntitiyEntities erp)
        {
            EnsureOnlineMusteriColumn(erp);
            // ISNULL turns null text into empty strings, so callers get "" rather than null. Each
            // column is aliased to its DTO property name so SqlQuery can map it.
            return erp.Database.SqlQuery<PaketMusteriDto>(@"
SELECT Id,
       ISNULL(Adi,'') AS Adi,
       ISNULL(Adres,'') AS Adres,
       ISNULL(Tel,'') AS Tel,
       ISNULL(VergiTcno,'') AS VergiTcno,
       CAST(ISNULL(OnlineMusteri,0) AS bit) AS OnlineMusteri
FROM RestaurantPaketMusterileri
ORDER BY Adi").ToList();
        }

        public static PaketMusteriDto Save(Erp_EntitiyEntities erp, int id, string adi, string adres, string tel, string vergiTcno, bool onlineMusteri)
        {
            EnsureOnlineMusteriColumn(erp);
            // Null or whitespace-only names become "" and are rejected; "  Ali " is stored as
            // "Ali".
            adi = (adi ?? "").Trim();
            if (string.IsNullOrEmpty(adi))
                throw new ArgumentException("Müşteri adı zorunlu.");

            RestaurantPaketMusterileri row = null;
            if (id > 0)
                row = erp.RestaurantPaketMusterileri.FirstOrDefault(p => p.Id == id);
            // An id of zero and an id with no matching row both insert a new customer, so a stale
            // id does not fail.
            if (row == null)
            {
                row = new RestaurantPaketMusterileri();
                erp.RestaurantPaketMusterileri.Add(row);
            }

            row.Adi = adi;
            row.Adres = adres ?? "";
            row.Tel = tel ?? "";
            row.VergiTcno = vergiTcno ?? "";
            // Must run before the UPDATE below, since a new row's Id is only filled in once
            // SaveChanges inserts it.
            erp.SaveChanges();

            // OnlineMusteri alanı entity migration'dan bağımsız — ham SQL ile yaz.
            erp.Database.ExecuteSqlCommand(
                "UPDATE RestaurantPaketMusterileri SET OnlineMusteri=@OnlineMusteri WHERE Id=@Id",
                new SqlParameter("@OnlineMusteri", onlineMusteri),
                new SqlParameter("@Id", row.Id));

            // The returned flag echoes the argument rather than being reread from the database.
            return new PaketMusteriDto
            {
                Id = row.Id,
                Adi = row.Adi ?? "",
                Adres = row.Adres ?? "",
                Tel = row.Tel ?? "",
                VergiTcno = row.VergiTcno ?? "",
                OnlineMusteri = onlineMusteri
            };
        }

        /// <summary>
        /// Silme: eğer bu müşteriye bağlı Adisyon varsa reddet.
        /// </summary>
        public static RestaurantAdisyonOperationsHelper.OperationResult Delete(Erp_EntitiyEntities erp, int id)
        {
            if (id <= 0) return RestaurantAdisyonOperationsHelper.OperationResult.Fail("Geçersiz Id.");
            var row = erp.RestaurantPaketMusterileri.FirstOrDefault(p => p.Id == id);
            if (row == null) return RestaurantAdisyonOperationsHelper.OperationResult.Fail("Paket müşteri bulunamadı.");

            // Only existence matters; one referencing row is enough to block deletion.
            var bagli = erp.RestaurantAdisyonlar.FirstOrDefault(a => a.PaketMusteriId == id);
            if (bagli != null)
                return RestaurantAdisyonOperationsHelper.OperationResult.Fail("Paket müşterisi hareket görmüş, silinemez.");

            erp.RestaurantPaketMusterileri.Remove(row);
            erp.SaveChanges();
            return RestaurantAdisyonOperationsHelper.OperationResult.Ok("Silindi.");
        }
    }
}
