/*
 * Carries every field needed to create or update a cari in one request. It covers identity,
 * address, tax, e-invoice and risk settings.
 */
namespace RenraLix.Models.Cari
{
    public class PostCreateOrUpdateCariRequest
    {
        /// <summary>
        /// Id is a long, unlike the int ids in the other request types.
        /// </summary>
        public long Id { get; set; }
        public string Kodu { get; set; }
        public string Unvan { get; set; }

        public string SahisAdi { get; set; }
        public string SahisSoyadi { get; set; }

        public bool Aktif { get; set; }

        public string Adres { get; set; }
        public int Turu { get; set; }
        public int SirketTuru { get; set; }
        public string Ilce { get; set; }
        public string Il { get; set; }
        public string Ulke { get; set; }
        public string Email { get; set; }
        public string Tckno { get; set; }
        public string VergiNo { get; set; }
        public string VergiDairesi { get; set; }
        public bool? Efatura { get; set; }
        public string EfaturaPkEtiketi { get; set; }
        public string EfaturaGbEtiketi { get; set; }
        public string Tel { get; set; }
        public int PlasiyerId { get; set; }
        public string GrupKodu { get; set; }

        /// <summary>
        /// The e-invoice scenario comes as a nullable int plus a separate text form.
        /// </summary>
        public int? EfaturaSenaryo { get; set; }
        public string EfaturaSenaryoText { get; set; }

        public decimal Risklimit { get; set; }
        public int RutGunu { get; set; }

        /// <summary>
        /// These three nullable fields start as false, false and 0, so they are null only when the
        /// sender sets them to null.
        /// </summary>
        public bool? MobilSatisRiskInsiyatifli { get; set; } = false;
        public bool? MobilSatisdaGunuGecInsiyatifi { get; set; } = false;
        public int? RiskDavranim { get; set; } = 0;
    }
}
