/*
 * Carries the result of a login. It holds a token, the active company and warehouse codes, several
 * integer identifiers, a long set of boolean permission flags and nested company data. Members
 * with internal setters can only be assigned inside this assembly, so outside code can read them
 * but not fill them.
 */
namespace RenraLix.Models.Erp
{
    public class LoginResult
    {
        #region Web User

        public string Token { get; set; }
        /// <summary>
        /// Every bool flag defaults to false, so a permission the producer never sets reads false.
        /// </summary>
        public bool MobilCariYetki { get; set; }
        public bool MobilMalzemeYetki { get; set; }
        public bool MobilFaturaSatisFaturaYetki { get; set; }
        public bool MobilFaturaAlisFaturaYetki { get; set; }
        public bool MobilEfaturaGidenYetki { get; set; }
        public bool MobilEfaturaGelenYetki { get; set; }
        public bool MobilCekYetki { get; set; }
        public bool MobilSenetYetki { get; set; }
        public bool MobilHizmetYetki { get; set; }
        public bool MobilBankaYetki { get; set; }
        public bool MobilCanliBankaYetki { get; set; }
        public bool MobilRaporSatisYetki { get; set; }
        public bool MobilRaporAlisYetki { get; set; }
        public bool MobilRaporGiderYetki { get; set; }
        public bool MobilTahsilatYetki { get; set; }
        public bool MobilOdemeYetki { get; set; }
        public bool MobilKasaYetki { get; set; }
        public bool MobilKrediKartiYetki { get; set; }
        public bool MobilKrediYetki { get; set; }
        public bool MobilTalepYetki { get; set; }
        public bool MobilDashboardYetki { get; set; }
        public bool MobilInsaatSantiyeYetki { get; set; }
        public bool MobilIrsaliyeYetkisi { get; set; }
        public bool MobilDemirbasYetki { get; set; }
        public string AktifSirketKodu { get; set; }
        /// <summary>
        /// ID is a separate integer from MobilTemsilciId and UretimIstasyonId, and each is assigned
        /// on its own.
        /// </summary>
        public int ID { get; set; }
        public bool MobilSiparisYetkiVerilen { get; set; }
        public bool MobilTeklifYetkiVerilen { get; set; }
        public bool MobilSiparisOnayYetkisi { get; set; }
        public bool MobilSahaGelenTahsilatYetki { get; set; }
        public bool MobilPersonelYetki { get; set; }
        public bool MobilTeklifYetkiAlinan { get; set; }
        public bool MobilSiparisYetkiAlinan { get; set; }
        public bool MobilNakitAkisRaporYetki { get; set; }
        public bool MobilSatisYoneticiKonsYetki { get; set; }
        public bool MobilSantiyeYetki { get; set; }
        public bool MobilTeknikServisYetki { get; set; }
        public bool CokluSirketYetkisi { get; set; }
        public bool MobilYetkiCrm { get; set; }
        public bool MobilTemsilciKullanimi { get; set; }
        /// <summary>
        /// Nothing here ties this id to MobilTemsilciKullanimi, and an unset id reads 0 whatever
        /// the flag says.
        /// </summary>
        public int MobilTemsilciId { get; internal set; }
        public bool EBelgeGonderimYetkisi { get; internal set; }
        public string Vkno { get; internal set; }
        public int UretimIstasyonId { get; internal set; }
        /// <summary>
        /// Like the other internal-setter members, only this assembly can set this flag.
        /// </summary>
        public bool MobilKasaSadeceGizliBakiye { get; internal set; }

        #endregion

        #region SirketData

        /// <summary>
        /// Has no initialiser, so it stays null until it is assigned.
        /// </summary>
        public SirketVerisiDto SirketVerisi { get; set; }

        #endregion

        /// <summary>
        /// These four members sit outside both regions and also have internal setters.
        /// </summary>
        public bool MobilRaporYetki { get; internal set; }
        public bool MobilPosYetki { get; internal set; }
        public bool AdminYetki { get; internal set; }
        public string AktifAmbarKodu { get; internal set; }
    }
}
