/*
 * Defines the Entity Framework 6 context that gives the rest of the library its entity sets, one
 * DbSet property per mapped entity type, and adds a lock-date guard around saving KasaFisi rows.
 * Each instance takes its connection from Baglanti.ConnectionString and refuses to build a model
 * from Code First conventions, so the model has to come from metadata the context is given. On
 * every SaveChanges call, KasaGecmisiKilitKontrolEt first gathers the KasaFisi entries being
 * added, modified or deleted. It then passes each relevant KasaId and Tarih pair, new and
 * original, to KasaFisiTarihKilitliMi. That method finds the matching KasaKarti's KilitTarihi,
 * first among tracked entities and then in the database, and caches it per KasaId for the current
 * save. It throws KasaGecmisiKilitliException when the date falls on or before that lock date,
 * which stops the whole save before anything is written.
 */
namespace ErpEntityLibrary
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Linq;
    
    /// <summary>
    /// Each instance owns its own change tracker and connection, so entities loaded through one
    /// instance are not tracked by another, and the lock-date check in SaveChanges only sees
    /// changes made through the instance being saved. A DbContext is not safe for use from several
    /// threads at once and holds database resources until it is disposed, so callers normally
    /// create one per unit of work and dispose it when done, for example with a using block.
    /// </summary>
    public class Erp_EntitiyEntities : DbContext
    {
        /// <summary>
        /// Baglanti.ConnectionString is read every time a context is constructed, so a change to it
        /// only affects contexts created afterwards. The value goes to the DbContext(string)
        /// constructor, which accepts either a full connection string or a connection name. During
        /// construction DbContext also assigns every DbSet property below that has a public setter,
        /// so none of them is null on a freshly created instance and none needs to be initialised
        /// by hand.
        /// </summary>
        public Erp_EntitiyEntities()
            : base(Baglanti.ConnectionString)
        {
        }
    
        /// <summary>
        /// Entity Framework calls this only when it builds the model itself from the entity classes
        /// by Code First conventions. When the context is given model metadata through its
        /// connection, the model is loaded from that metadata and this method is never reached.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing UnintentionalCodeFirstException turns an accidental Code First start into
            // an immediate failure on first use of the context, instead of a convention-built
            // model that could map the entity types to other tables or columns than the real
            // schema. Any mapping configuration written here would therefore never take effect;
            // changes to how an entity maps belong in the model metadata the context is given.
            throw new UnintentionalCodeFirstException();
        }
    
        /// <summary>
        /// Each of these properties is a query root: LINQ written against it is translated to SQL
        /// and sent only when the query is enumerated or a method such as ToList or FirstOrDefault
        /// runs. Add, Remove and Attach on a set only change what the change tracker holds, and
        /// nothing reaches the database until SaveChanges runs, which is where the KasaFisi lock
        /// check below takes place.
        /// </summary>
        public DbSet<BelgeDetaylari> BelgeDetaylari { get; set; }
        public DbSet<CariAltGruplari> CariAltGruplari { get; set; }
        public DbSet<CariGruplari> CariGruplari { get; set; }
        public DbSet<MalzemeAltKategoriler> MalzemeAltKategoriler { get; set; }
        public DbSet<MalzemeGruplari> MalzemeGruplari { get; set; }
        public DbSet<MalzemeKategorileri> MalzemeKategorileri { get; set; }
        /// <summary>
        /// The property name Malzemeler differs from its entity type Malzeme, as with KasaFisleri,
        /// KasaKartlari and Cariler further down. Code therefore needs the property name for
        /// queries through the context and the type name for Set&lt;T&gt;() and
        /// ChangeTracker.Entries&lt;T&gt;(); both routes lead to the same underlying set and the
        /// same tracked entities.
        /// </summary>
        public DbSet<Malzeme> Malzemeler { get; set; }
        public DbSet<MalzemeResimleri> MalzemeResimleri { get; set; }
        public DbSet<CariResimleri> CariResimleri { get; set; }
        public DbSet<CariHareketleri> CariHareketleri { get; set; }
        public DbSet<CariTicariIslemGruplari> CariTicariIslemGruplari { get; set; }
        public DbSet<DovizKurlari> DovizKurlari { get; set; }
        public DbSet<Dovizturleri> Dovizturleri { get; set; }
        /// <summary>
        /// KasaFisi is the only entity type whose writes SaveChanges inspects. The check selects
        /// entries by type through the change tracker, so it also covers KasaFisi objects added
        /// through Set&lt;KasaFisi&gt;() or reached by navigation from another tracked entity, not
        /// only those added through this property.
        /// </summary>
        public DbSet<KasaFisi> KasaFisleri { get; set; }
        /// <summary>
        /// KasaKartlari is where KasaFisiTarihKilitliMi reads the KilitTarihi that a KasaFisi date
        /// is compared against. A card already tracked by this context wins over the stored row, so
        /// an unsaved edit to a card's KilitTarihi made through the same context changes the
        /// outcome of the check during that save.
        /// </summary>
        public DbSet<KasaKarti> KasaKartlari { get; set; }
        public DbSet<MalzemeAmbarlari> MalzemeAmbarlari { get; set; }
        public DbSet<OdemeTipleri> OdemeTipleri { get; set; }
        public DbSet<Bolumler> Bolumler { get; set; }
        public DbSet<CariHareketFisleri> CariHareketFisleri { get; set; }
        public DbSet<Fiyatlar> Fiyatlar { get; set; }
        public DbSet<NumaraSablonu> NumaraSablonu { get; set; }
        public DbSet<Sirketler> Sirketler { get; set; }
        public DbSet<Plasiyer> Plasiyer { get; set; }
        public DbSet<Cekler> Cekler { get; set; }
        public DbSet<BankaFisleri> BankaFisleri { get; set; }
        public DbSet<BankaHareketleri> BankaHareketleri { get; set; }
        public DbSet<Bankalar> Bankalar { get; set; }
        public DbSet<BankaHesaplari> BankaHesaplari { get; set; }
        public DbSet<MalzemeFisleri> MalzemeFisleri { get; set; }
        public DbSet<ReportsLayout> ReportsLayout { get; set; }
        public DbSet<KullaniciDizaynOndegerleri> KullaniciDizaynOndegerleri { get; set; }
        public DbSet<TeklifDetaylari> TeklifDetaylari { get; set; }
        public DbSet<Teklifler> Teklifler { get; set; }
        public DbSet<SiparisDetaylari> SiparisDetaylari { get; set; }
        public DbSet<Siparisler> Siparisler { get; set; }
        public DbSet<UretimReceteDetaylari> UretimReceteDetaylari { get; set; }
        public DbSet<UretimReceteleri> UretimReceteleri { get; set; }
        public DbSet<UretimIsEmirleri> UretimIsEmirleri { get; set; }
        public DbSet<Uretimler> Uretimler { get; set; }
        public DbSet<UretimDetaylari> UretimDetaylari { get; set; }
        public DbSet<KrediKartHarcama> KrediKartHarcama { get; set; }
        public DbSet<KrediKartHarcamaDetay> KrediKartHarcamaDetay { get; set; }
        public DbSet<VisaPoslar> VisaPoslar { get; set; }
        public DbSet<GelenCagrilar> GelenCagrilar { get; set; }
        public DbSet<RestaurantHizliSatisButonlari> RestaurantHizliSatisButonlari { get; set; }
        public DbSet<SevkiyatTurleri> SevkiyatTurleri { get; set; }
        public DbSet<YemekCekleri> YemekCekleri { get; set; }
        public DbSet<YemekCekTurleri> YemekCekTurleri { get; set; }
        public DbSet<MalzemeOzellik> MalzemeOzellik { get; set; }
        public DbSet<ReportsPivotLayout> ReportsPivotLayout { get; set; }
        public DbSet<Senetler> Senetler { get; set; }
        public DbSet<CekSenetBordrolari> CekSenetBordrolari { get; set; }
        public DbSet<Personel> Personel { get; set; }
        public DbSet<PersonelHareketleri> PersonelHareketleri { get; set; }
        public DbSet<PersonelDepertman> PersonelDepertman { get; set; }
        public DbSet<PersonelHareketFisleri> PersonelHareketFisleri { get; set; }
        public DbSet<OdemeHareketleri> OdemeHareketleri { get; set; }
        public DbSet<DbVersiyon> DbVersiyon { get; set; }
        public DbSet<MalzemeBeden> MalzemeBeden { get; set; }
        public DbSet<MalzemeBedeniliski> MalzemeBedeniliski { get; set; }
        public DbSet<MalzemeRenkiliski> MalzemeRenkiliski { get; set; }
        public DbSet<DbUpdateError> DbUpdateError { get; set; }
        public DbSet<MalzemeRenk> MalzemeRenk { get; set; }
        public DbSet<CekSenetHareketleri> CekSenetHareketleri { get; set; }
        public DbSet<PersonelAile> PersonelAile { get; set; }
        public DbSet<PersonelBordroSabitleri> PersonelBordroSabitleri { get; set; }
        public DbSet<PersonelPuantaj> PersonelPuantaj { get; set; }
        public DbSet<PersonelPuantajKaydi> PersonelPuantajKaydi { get; set; }
        public DbSet<PersonelFazlaMesai> PersonelFazlaMesai { get; set; }
        public DbSet<Personelizin> Personelizin { get; set; }
        public DbSet<GorevDetaylar> GorevDetaylar { get; set; }
        public DbSet<Gorevler> Gorevler { get; set; }
        public DbSet<GorevZamanlari> GorevZamanlari { get; set; }
        public DbSet<PaletFisleri> PaletFisleri { get; set; }
        public DbSet<PaletHareket> PaletHareket { get; set; }
        public DbSet<PaletKartlari> PaletKartlari { get; set; }
        public DbSet<Modules> Modules { get; set; }
        public DbSet<WebReports> WebReports { get; set; }
        public DbSet<KullaniciRehberGorunum> KullaniciRehberGorunum { get; set; }
        public DbSet<MarketHizliSatisButonlari> MarketHizliSatisButonlari { get; set; }
        public DbSet<CariSube> CariSube { get; set; }
        public DbSet<DasboardLayout> DasboardLayout { get; set; }
        public DbSet<MarketTeshir> MarketTeshir { get; set; }
        public DbSet<MarketLokasyonMobileKullaniciBaglanti> MarketLokasyonMobileKullaniciBaglanti { get; set; }
        public DbSet<UretimReceteAmbalaj> UretimReceteAmbalaj { get; set; }
        public DbSet<UretimReceteGiderleri> UretimReceteGiderleri { get; set; }
        public DbSet<MobilTerminalParametre> MobilTerminalParametre { get; set; }
        public DbSet<PlasiyerRut> PlasiyerRut { get; set; }
        public DbSet<MalzemeBarkodlari> MalzemeBarkodlari { get; set; }
        public DbSet<Appointments> Appointments { get; set; }
        public DbSet<Resources> Resources { get; set; }
        public DbSet<Sozlesme> Sozlesme { get; set; }
        public DbSet<SozlesmeDetaylari> SozlesmeDetaylari { get; set; }
        public DbSet<SozlesmeDonusleri> SozlesmeDonusleri { get; set; }
        public DbSet<SozlesmeTurDigerPeryod> SozlesmeTurDigerPeryod { get; set; }
        public DbSet<SozlesmeTurleri> SozlesmeTurleri { get; set; }
        public DbSet<KullaniciGorunum> KullaniciGorunum { get; set; }
        public DbSet<KullaniciYetkileri> KullaniciYetkileri { get; set; }
        public DbSet<ZiraatAletler> ZiraatAletler { get; set; }
        public DbSet<ZiraatAletTurleri> ZiraatAletTurleri { get; set; }
        public DbSet<ZiraatAraziArzTurleri> ZiraatAraziArzTurleri { get; set; }
        public DbSet<ZiraatAraziSahiplikSekli> ZiraatAraziSahiplikSekli { get; set; }
        public DbSet<ZiraatIlIlceler> ZiraatIlIlceler { get; set; }
        public DbSet<KullaniciSonIslemTuru> KullaniciSonIslemTuru { get; set; }
        public DbSet<ZiraatSiciller> ZiraatSiciller { get; set; }
        public DbSet<ZiraatHayvanlar> ZiraatHayvanlar { get; set; }
        public DbSet<ZiraatHayvanTurleri> ZiraatHayvanTurleri { get; set; }
        public DbSet<ZiraatSicilResimleri> ZiraatSicilResimleri { get; set; }
        public DbSet<ZiraatIslemler> ZiraatIslemler { get; set; }
        public DbSet<ZiraatSicilHareketleri> ZiraatSicilHareketleri { get; set; }
        public DbSet<ZiraatAraziler> ZiraatAraziler { get; set; }
        public DbSet<ZiraatMahalle> ZiraatMahalle { get; set; }
        public DbSet<ZiraatSabitleriAraziTur> ZiraatSabitleriAraziTur { get; set; }
        public DbSet<ZiraatSabitleriHayvan> ZiraatSabitleriHayvan { get; set; }
        public DbSet<ZiraatSabitleriGenel> ZiraatSabitleriGenel { get; set; }
        public DbSet<TempZAraziler> TempZAraziler { get; set; }
        public DbSet<TempZHayvanlar> TempZHayvanlar { get; set; }
        public DbSet<TempZIslemler> TempZIslemler { get; set; }
        public DbSet<TempZsiciller> TempZsiciller { get; set; }
        public DbSet<CARI_HRK> CARI_HRK { get; set; }
        public DbSet<UYE> UYE { get; set; }
        public DbSet<SozlesmeTeshirleri> SozlesmeTeshirleri { get; set; }
        public DbSet<SozlesmeDetaylariHaricMalzemeTutulacaklar> SozlesmeDetaylariHaricMalzemeTutulacaklar { get; set; }
        public DbSet<SozlesmeHistory> SozlesmeHistory { get; set; }
        /// <summary>
        /// Entity types whose names contain Kasa, such as DisProgramKasaOnaylama and
        /// DisProgramKasaOnayliDevir here or KasaDevirOnayliTutarlar and PerakendeKasalar further
        /// down, are not covered by the lock-date check; only KasaFisi entries are tested before
        /// saving.
        /// </summary>
        public DbSet<DisProgramKasaOnaylama> DisProgramKasaOnaylama { get; set; }
        public DbSet<DisProgramKasaOnayliDevir> DisProgramKasaOnayliDevir { get; set; }
        public DbSet<YazarKasaPos> YazarKasaPos { get; set; }
        public DbSet<DisProgramBankaOnaylama> DisProgramBankaOnaylama { get; set; }
        public DbSet<DisProgramBankaOnayliDevir> DisProgramBankaOnayliDevir { get; set; }
        public DbSet<DisProgramCariOnaylama> DisProgramCariOnaylama { get; set; }
        public DbSet<KullaniciBolumYetki> KullaniciBolumYetki { get; set; }
        /// <summary>
        /// YazarKasaPoslar and YazarKasaPos above are two separate entity types, each with its own
        /// set, not a plural and singular of one type, so choosing between them means checking
        /// which entity class the calling code works with.
        /// </summary>
        public DbSet<YazarKasaPoslar> YazarKasaPoslar { get; set; }
        public DbSet<PerakendeMalzemeOtoEtiketBasim> PerakendeMalzemeOtoEtiketBasim { get; set; }
        public DbSet<DisProgramSatinalmaci> DisProgramSatinalmaci { get; set; }
        public DbSet<SozlesmeHedefleri> SozlesmeHedefleri { get; set; }
        public DbSet<DisProgramFirmaHedefleri> DisProgramFirmaHedefleri { get; set; }
        public DbSet<TeknikServisFisDetaylari> TeknikServisFisDetaylari { get; set; }
        public DbSet<TeknikServisFisi> TeknikServisFisi { get; set; }
        public DbSet<TeknikServisFisResimleri> TeknikServisFisResimleri { get; set; }
        public DbSet<TeknikServisMalzemeler> TeknikServisMalzemeler { get; set; }
        public DbSet<ZiraatTebligatTakipListesi> ZiraatTebligatTakipListesi { get; set; }
        public DbSet<TopluMesajAlicilar> TopluMesajAlicilar { get; set; }
        public DbSet<TopluMesajAnaKaydi> TopluMesajAnaKaydi { get; set; }
        public DbSet<TopluMesajParametreleri> TopluMesajParametreleri { get; set; }
        public DbSet<TeknikServisBakimPeryot> TeknikServisBakimPeryot { get; set; }
        public DbSet<TeknikServisFisiBakimaTabiMalzemeler> TeknikServisFisiBakimaTabiMalzemeler { get; set; }
        public DbSet<SozlesmeDonusFaturaEslesme> SozlesmeDonusFaturaEslesme { get; set; }
        public DbSet<Demirbaslar> Demirbaslar { get; set; }
        public DbSet<DemirBasOzellik> DemirBasOzellik { get; set; }
        public DbSet<DemirbasResimleri> DemirbasResimleri { get; set; }
        public DbSet<DemirBasZimmetleri> DemirBasZimmetleri { get; set; }
        public DbSet<SettingsRibbonDesing> SettingsRibbonDesing { get; set; }
        public DbSet<DemirbasBelgeDetaylari> DemirbasBelgeDetaylari { get; set; }
        public DbSet<DemirbasBelgeleri> DemirbasBelgeleri { get; set; }
        public DbSet<ParcaliSenetTahsilati> ParcaliSenetTahsilati { get; set; }
        public DbSet<CariHesapMutabakat> CariHesapMutabakat { get; set; }
        public DbSet<CariHesapBaBsMutabakat> CariHesapBaBsMutabakat { get; set; }
        public DbSet<TeknikServisFisiElektrikSektoru> TeknikServisFisiElektrikSektoru { get; set; }
        public DbSet<MalzemeSayimDetaylari> MalzemeSayimDetaylari { get; set; }
        /// <summary>
        /// The name MalzemeSayimları contains a letter outside ASCII. C# accepts it in identifiers,
        /// but code referring to this member must use exactly the same character, because a
        /// similar-looking ASCII letter names a different member and fails to compile.
        /// </summary>
        public DbSet<MalzemeSayimları> MalzemeSayimları { get; set; }
        public DbSet<DisProgramKasaIcmalDetaylari> DisProgramKasaIcmalDetaylari { get; set; }
        public DbSet<DisProgramKasaIcmalleri> DisProgramKasaIcmalleri { get; set; }
        /// <summary>
        /// DisProgramKasaıcmalGiderleri uses a dotless ı where the neighbouring
        /// DisProgramKasaIcmalDetaylari, DisProgramKasaIcmalleri and DisProgramKasaIcmalParaDagilim
        /// use a plain I, so a text search for KasaIcmal does not find this member.
        /// </summary>
        public DbSet<DisProgramKasaıcmalGiderleri> DisProgramKasaıcmalGiderleri { get; set; }
        public DbSet<DisProgramKasaIcmalParaDagilim> DisProgramKasaIcmalParaDagilim { get; set; }
        public DbSet<MalzemeAmbarParametreleri> MalzemeAmbarParametreleri { get; set; }
        public DbSet<DisProgramKasaIcmalBozukParaDagilim> DisProgramKasaIcmalBozukParaDagilim { get; set; }
        public DbSet<MuhasebeFisDetaylari> MuhasebeFisDetaylari { get; set; }
        public DbSet<MuhasebeFisleri> MuhasebeFisleri { get; set; }
        public DbSet<MuhasebeHesapPlani> MuhasebeHesapPlani { get; set; }
        public DbSet<DemirbasAmortisman> DemirbasAmortisman { get; set; }
        public DbSet<RaporFifoTemp> RaporFifoTemp { get; set; }
        public DbSet<MenuDesktop> MenuDesktop { get; set; }
        public DbSet<Rehber> Rehber { get; set; }
        public DbSet<RehberResimleri> RehberResimleri { get; set; }
        public DbSet<BelgeHistory> BelgeHistory { get; set; }
        public DbSet<BelgeDetaylariTempWeb> BelgeDetaylariTempWeb { get; set; }
        public DbSet<BankaKartBin> BankaKartBin { get; set; }
        public DbSet<KrediKartiOnlineTahsilatlar> KrediKartiOnlineTahsilatlar { get; set; }
        public DbSet<KrediKartiTaksitOranlari> KrediKartiTaksitOranlari { get; set; }
        public DbSet<KrediKartiOnlineTahsilatIstekleri> KrediKartiOnlineTahsilatIstekleri { get; set; }
        public DbSet<PersonelVardiya> PersonelVardiya { get; set; }
        public DbSet<PersonelCalisma> PersonelCalisma { get; set; }
        public DbSet<PersonelDepertmanGorevleri> PersonelDepertmanGorevleri { get; set; }
        public DbSet<TopluMesajMailLog> TopluMesajMailLog { get; set; }
        public DbSet<PersonelCalismaMain> PersonelCalismaMain { get; set; }
        public DbSet<PersonelGunlukPuantaj> PersonelGunlukPuantaj { get; set; }
        public DbSet<PersonelGunlukPuantajKaydi> PersonelGunlukPuantajKaydi { get; set; }
        public DbSet<PersonelGunlukPuantajOzeti> PersonelGunlukPuantajOzeti { get; set; }
        public DbSet<Makineler> Makineler { get; set; }
        public DbSet<IsPlani> IsPlani { get; set; }
        public DbSet<IsPlaniMain> IsPlaniMain { get; set; }
        public DbSet<Hatirlatma> Hatirlatma { get; set; }
        public DbSet<PersonelOzelKodlari> PersonelOzelKodlari { get; set; }
        public DbSet<ParametreCariHesap> ParametreCariHesap { get; set; }
        public DbSet<MezbaaHayvanlar> MezbaaHayvanlar { get; set; }
        public DbSet<MezbaaHayvanTurleri> MezbaaHayvanTurleri { get; set; }
        public DbSet<MezbaaKarkasTurleri> MezbaaKarkasTurleri { get; set; }
        public DbSet<MezbaaKantarlar> MezbaaKantarlar { get; set; }
        public DbSet<MezbaaKantarOnline> MezbaaKantarOnline { get; set; }
        public DbSet<MezbaaGenelParametre> MezbaaGenelParametre { get; set; }
        public DbSet<ST_TABLO_ODEMESEKLI> ST_TABLO_ODEMESEKLI { get; set; }
        public DbSet<ST_TABLO_TESLIMSEKLI> ST_TABLO_TESLIMSEKLI { get; set; }
        public DbSet<ST_TABLO_KULLANICI> ST_TABLO_KULLANICI { get; set; }
        public DbSet<Kisayollar> Kisayollar { get; set; }
        public DbSet<ST_TABLO_BANKA> ST_TABLO_BANKA { get; set; }
        public DbSet<ST_TABLO_TAHSILATDETAY> ST_TABLO_TAHSILATDETAY { get; set; }
        public DbSet<ST_TABLO_TAHSILATFIS> ST_TABLO_TAHSILATFIS { get; set; }
        public DbSet<ST_TABLO_LOGLAR> ST_TABLO_LOGLAR { get; set; }
        public DbSet<ST_TABLO_SATISKOSUL> ST_TABLO_SATISKOSUL { get; set; }
        public DbSet<ST_TABLO_SATISKOSULCARILER> ST_TABLO_SATISKOSULCARILER { get; set; }
        public DbSet<ST_TABLO_SATISKOSULDETAY> ST_TABLO_SATISKOSULDETAY { get; set; }
        public DbSet<ST_TABLO_SATISKOSULHARICCARILER> ST_TABLO_SATISKOSULHARICCARILER { get; set; }
        public DbSet<ST_TABLO_CARIURUNYASAK> ST_TABLO_CARIURUNYASAK { get; set; }
        public DbSet<OnlineCariHesapExtreGonderim> OnlineCariHesapExtreGonderim { get; set; }
        public DbSet<ST_TABLO_LOGLARHATA> ST_TABLO_LOGLARHATA { get; set; }
        public DbSet<WebSepetler> WebSepetler { get; set; }
        public DbSet<WebSiparisDetaylari> WebSiparisDetaylari { get; set; }
        public DbSet<WebSiparisler> WebSiparisler { get; set; }
        public DbSet<AspNetRoles> AspNetRoles { get; set; }
        public DbSet<AspNetUserClaims> AspNetUserClaims { get; set; }
        public DbSet<AspNetUserLogins> AspNetUserLogins { get; set; }
        public DbSet<AspNetUserRoles> AspNetUserRoles { get; set; }
        public DbSet<AspNetUsers> AspNetUsers { get; set; }
        public DbSet<WebDynamicPages> WebDynamicPages { get; set; }
        public DbSet<WebKullaniciAdresleri> WebKullaniciAdresleri { get; set; }
        public DbSet<WebMalzemeYorumlari> WebMalzemeYorumlari { get; set; }
        public DbSet<WebSonGezilenUrunler> WebSonGezilenUrunler { get; set; }
        public DbSet<WebTakipettiklerim> WebTakipettiklerim { get; set; }
        public DbSet<Efaturalar> Efaturalar { get; set; }
        public DbSet<GibdeKayitliKullanicilar> GibdeKayitliKullanicilar { get; set; }
        public DbSet<EfaturalarGelen> EfaturalarGelen { get; set; }
        public DbSet<TBL_DEPO_LOTURUNYERI> TBL_DEPO_LOTURUNYERI { get; set; }
        public DbSet<MalzemeDokumanBelge> MalzemeDokumanBelge { get; set; }
        public DbSet<MasrafMerkezleri> MasrafMerkezleri { get; set; }
        public DbSet<CariDokumanBelge> CariDokumanBelge { get; set; }
        public DbSet<ProjeKodlari> ProjeKodlari { get; set; }
        public DbSet<BelgeDokuman> BelgeDokuman { get; set; }
        public DbSet<MalzemeFisiDokuman> MalzemeFisiDokuman { get; set; }
        public DbSet<BankaFisDokumanBelge> BankaFisDokumanBelge { get; set; }
        public DbSet<CekSenetBordroDokumanBelge> CekSenetBordroDokumanBelge { get; set; }
        public DbSet<MasrafDagilimFisleri> MasrafDagilimFisleri { get; set; }
        public DbSet<SemtMah> SemtMah { get; set; }
        public DbSet<Sehirler> Sehirler { get; set; }
        public DbSet<Ulkeler> Ulkeler { get; set; }
        public DbSet<Ilceler> Ilceler { get; set; }
        public DbSet<SerbestUretimDetaylari> SerbestUretimDetaylari { get; set; }
        public DbSet<SerbestUretimler> SerbestUretimler { get; set; }
        public DbSet<DisTicaretTasimaTipi> DisTicaretTasimaTipi { get; set; }
        public DbSet<DisTicaretTeslimSekli> DisTicaretTeslimSekli { get; set; }
        public DbSet<DisTicaretIhracatFisleri> DisTicaretIhracatFisleri { get; set; }
        public DbSet<BildirimMerkezi> BildirimMerkezi { get; set; }
        public DbSet<MalzemelerCokluDiller> MalzemelerCokluDiller { get; set; }
        public DbSet<Araclar> Araclar { get; set; }
        public DbSet<DisTicaretihracatFisBelgeleri> DisTicaretihracatFisBelgeleri { get; set; }
        public DbSet<DisTicaretOnayAkisi> DisTicaretOnayAkisi { get; set; }
        public DbSet<DisTicaretPackingDetails> DisTicaretPackingDetails { get; set; }
        public DbSet<GtipKodlari> GtipKodlari { get; set; }
        public DbSet<UretimRecetesiMasrafMerkeziBaglanti> UretimRecetesiMasrafMerkeziBaglanti { get; set; }
        public DbSet<PaketKapTurleri> PaketKapTurleri { get; set; }
        public DbSet<KdvIstisnaKodlari> KdvIstisnaKodlari { get; set; }
        public DbSet<SiparisDokuman> SiparisDokuman { get; set; }
        public DbSet<TeklifDokuman> TeklifDokuman { get; set; }
        public DbSet<SerbestUretimDokuman> SerbestUretimDokuman { get; set; }
        public DbSet<NumaraSablonuDinamik> NumaraSablonuDinamik { get; set; }
        public DbSet<BankaKredileri> BankaKredileri { get; set; }
        public DbSet<KrediKartlari> KrediKartlari { get; set; }
        public DbSet<DisTicaretIthalatFisleri> DisTicaretIthalatFisleri { get; set; }
        public DbSet<DisTicaretithalatFisBelgeleri> DisTicaretithalatFisBelgeleri { get; set; }
        public DbSet<DokumanYonetimBelgeleri> DokumanYonetimBelgeleri { get; set; }
        public DbSet<DokumanYonetimKlasorler> DokumanYonetimKlasorler { get; set; }
        public DbSet<DigerOdemeVeAlacaklar> DigerOdemeVeAlacaklar { get; set; }
        public DbSet<PersonelDokumanBelge> PersonelDokumanBelge { get; set; }
        public DbSet<EfaturaMalzemeEsleme> EfaturaMalzemeEsleme { get; set; }
        public DbSet<MuhasebeBilancoPlani> MuhasebeBilancoPlani { get; set; }
        public DbSet<TevkifatKodlari> TevkifatKodlari { get; set; }
        public DbSet<Kredi> Kredi { get; set; }
        public DbSet<KrediOdemePlani> KrediOdemePlani { get; set; }
        public DbSet<FifoTempTable> FifoTempTable { get; set; }
        public DbSet<HastaneHastaliklar> HastaneHastaliklar { get; set; }
        public DbSet<CariGorusmeToplantiZiyaretler> CariGorusmeToplantiZiyaretler { get; set; }
        public DbSet<CariGorusmeToplantiZiyaretTurleri> CariGorusmeToplantiZiyaretTurleri { get; set; }
        public DbSet<CariSorunIstekSikayet> CariSorunIstekSikayet { get; set; }
        public DbSet<TaslakUretimDetaylari> TaslakUretimDetaylari { get; set; }
        public DbSet<TaslakUretimDokuman> TaslakUretimDokuman { get; set; }
        public DbSet<TaslakUretimler> TaslakUretimler { get; set; }
        public DbSet<TedaviDetaylari> TedaviDetaylari { get; set; }
        public DbSet<TedaviHistory> TedaviHistory { get; set; }
        public DbSet<Tedaviler> Tedaviler { get; set; }
        public DbSet<Belgeler> Belgeler { get; set; }
        public DbSet<ReportsLayoutWeb> ReportsLayoutWeb { get; set; }
        public DbSet<SiparisHistory> SiparisHistory { get; set; }
        public DbSet<EkVergiKodlari> EkVergiKodlari { get; set; }
        public DbSet<ST_TABLO_RUT> ST_TABLO_RUT { get; set; }
        public DbSet<ST_TABLO_UYARILAR> ST_TABLO_UYARILAR { get; set; }
        public DbSet<ST_TABLO_ZIYARET> ST_TABLO_ZIYARET { get; set; }
        public DbSet<EIrsaliyeler> EIrsaliyeler { get; set; }
        public DbSet<EIrsaliyelerGelen> EIrsaliyelerGelen { get; set; }
        public DbSet<GibdeKayitliKullanicilarEirsaliye> GibdeKayitliKullanicilarEirsaliye { get; set; }
        public DbSet<ST_TABLO_PARCALICEKSENET> ST_TABLO_PARCALICEKSENET { get; set; }
        public DbSet<TasiyiciFirma> TasiyiciFirma { get; set; }
        public DbSet<TasiyiciPersoneller> TasiyiciPersoneller { get; set; }
        public DbSet<OnlineBaBsMutabakati> OnlineBaBsMutabakati { get; set; }
        public DbSet<OnlineCariHesapMutabakati> OnlineCariHesapMutabakati { get; set; }
        public DbSet<OnlineMutabakatParametreleri> OnlineMutabakatParametreleri { get; set; }
        public DbSet<OnlineButceHesapMutabakati> OnlineButceHesapMutabakati { get; set; }
        public DbSet<OnlineButceHesapMutabakatiDetay> OnlineButceHesapMutabakatiDetay { get; set; }
        public DbSet<OnlineMutabakatReportBaBs> OnlineMutabakatReportBaBs { get; set; }
        public DbSet<SantralGorusmeKayitlari> SantralGorusmeKayitlari { get; set; }
        public DbSet<WebBlog> WebBlog { get; set; }
        public DbSet<WebBlogYorumlari> WebBlogYorumlari { get; set; }
        public DbSet<WebSSSorular> WebSSSorular { get; set; }
        public DbSet<PersonelHareketFisDokuman> PersonelHareketFisDokuman { get; set; }
        public DbSet<CariBildirimler> CariBildirimler { get; set; }
        public DbSet<GrupMesajlari> GrupMesajlari { get; set; }
        public DbSet<KaliteKontrolSabitleriRecete> KaliteKontrolSabitleriRecete { get; set; }
        public DbSet<KaliteKontrolUretimIsEmri> KaliteKontrolUretimIsEmri { get; set; }
        public DbSet<UretimRecetesiTemelOrtakUretilecekMalzeme> UretimRecetesiTemelOrtakUretilecekMalzeme { get; set; }
        public DbSet<UretimIsEmriDetaylari> UretimIsEmriDetaylari { get; set; }
        public DbSet<ElsaViaPaketleri> ElsaViaPaketleri { get; set; }
        public DbSet<CariCrmAramaKayitlari> CariCrmAramaKayitlari { get; set; }
        public DbSet<EsyaKapcinsi> EsyaKapcinsi { get; set; }
        public DbSet<EMustahsilMakbuzu> EMustahsilMakbuzu { get; set; }
        public DbSet<Kantarlar> Kantarlar { get; set; }
        public DbSet<KantarTartim> KantarTartim { get; set; }
        public DbSet<FormDizaynlari> FormDizaynlari { get; set; }
        public DbSet<Log> Log { get; set; }
        public DbSet<KullaniciMenuAracDurumlari> KullaniciMenuAracDurumlari { get; set; }
        public DbSet<SikKullanilanlar> SikKullanilanlar { get; set; }
        public DbSet<Ajanda> Ajanda { get; set; }
        public DbSet<KapasiteRaporlari> KapasiteRaporlari { get; set; }
        public DbSet<KapasiteRaporuDetay> KapasiteRaporuDetay { get; set; }
        public DbSet<WebMusteri> WebMusteri { get; set; }
        public DbSet<LogEticaret> LogEticaret { get; set; }
        public DbSet<MobilRaporlar> MobilRaporlar { get; set; }
        public DbSet<MobilRaporParametre> MobilRaporParametre { get; set; }
        public DbSet<MobilRaporSorgu> MobilRaporSorgu { get; set; }
        public DbSet<MobilRaporSorguOzelFonksiyon> MobilRaporSorguOzelFonksiyon { get; set; }
        public DbSet<MobilRaporSorguParametre> MobilRaporSorguParametre { get; set; }
        public DbSet<MobilRaporYetkileri> MobilRaporYetkileri { get; set; }
        public DbSet<ProjeDokuman> ProjeDokuman { get; set; }
        public DbSet<ProjeResimleri> ProjeResimleri { get; set; }
        public DbSet<PerakendeKasalar> PerakendeKasalar { get; set; }
        public DbSet<PerakendeKasiyerler> PerakendeKasiyerler { get; set; }
        public DbSet<PerakendeLokasyonlar> PerakendeLokasyonlar { get; set; }
        public DbSet<PerakendeParametre> PerakendeParametre { get; set; }
        public DbSet<TBL_MOBIL_AMBAR> TBL_MOBIL_AMBAR { get; set; }
        public DbSet<TBL_MOBIL_GENELPARAMETRE> TBL_MOBIL_GENELPARAMETRE { get; set; }
        public DbSet<TBL_MOBIL_KULLANICI> TBL_MOBIL_KULLANICI { get; set; }
        public DbSet<TBL_MOBIL_TAKIPKOD> TBL_MOBIL_TAKIPKOD { get; set; }
        public DbSet<REPORT_TBL_RAPORHEDEF> REPORT_TBL_RAPORHEDEF { get; set; }
        public DbSet<REPORT_TBL_RAPORHEDEFDETAY> REPORT_TBL_RAPORHEDEFDETAY { get; set; }
        public DbSet<ST_TABLO_RAPOR_URUNGRUP> ST_TABLO_RAPOR_URUNGRUP { get; set; }
        public DbSet<HizmetGruplari> HizmetGruplari { get; set; }
        public DbSet<ESerbestMeslekMakbuzu> ESerbestMeslekMakbuzu { get; set; }
        public DbSet<CiftlikHayvanlar> CiftlikHayvanlar { get; set; }
        public DbSet<CiftlikHayvanTurleri> CiftlikHayvanTurleri { get; set; }
        public DbSet<CiftlikHayvanGiderYansitmalari> CiftlikHayvanGiderYansitmalari { get; set; }
        public DbSet<CiftlikYemDusumDetaylari> CiftlikYemDusumDetaylari { get; set; }
        public DbSet<CiftlikYemDusumler> CiftlikYemDusumler { get; set; }
        public DbSet<VeriAktarimSirketleri> VeriAktarimSirketleri { get; set; }
        public DbSet<YuklemeemirDetaylari> YuklemeemirDetaylari { get; set; }
        public DbSet<YuklemeEmirleri> YuklemeEmirleri { get; set; }
        public DbSet<YuklemeemirBelgeleri> YuklemeemirBelgeleri { get; set; }
        public DbSet<Languages> Languages { get; set; }
        public DbSet<DentalProcedure> DentalProcedure { get; set; }
        public DbSet<WebPaketElsaVia> WebPaketElsaVia { get; set; }
        public DbSet<CariOzelHesap> CariOzelHesap { get; set; }
        public DbSet<ElsaViaBildirimleri> ElsaViaBildirimleri { get; set; }
        public DbSet<FiyatFarkiParametre> FiyatFarkiParametre { get; set; }
        public DbSet<FiyatFarklari> FiyatFarklari { get; set; }
        public DbSet<FiyatFarklariDetaylari> FiyatFarklariDetaylari { get; set; }
        public DbSet<BelgeMasrafDagilimTablosu> BelgeMasrafDagilimTablosu { get; set; }
        public DbSet<BelgeMasrafDagitilanHizmetFaturalari> BelgeMasrafDagitilanHizmetFaturalari { get; set; }
        public DbSet<BelgeMasrafDagitma> BelgeMasrafDagitma { get; set; }
        public DbSet<MenuItems> MenuItems { get; set; }
        public DbSet<MasrafDagilimTablosu> MasrafDagilimTablosu { get; set; }
        public DbSet<EntegrasyonEvrimTemp> EntegrasyonEvrimTemp { get; set; }
        public DbSet<CrmMusteriGorusme> CrmMusteriGorusme { get; set; }
        public DbSet<Edefterler> Edefterler { get; set; }
        public DbSet<ModulKitleme> ModulKitleme { get; set; }
        public DbSet<BelgeHizmetDagilimTablosu> BelgeHizmetDagilimTablosu { get; set; }
        public DbSet<BelgeHizmetDagitma> BelgeHizmetDagitma { get; set; }
        public DbSet<BelgeHizmetGeliriDagitilanHizmetFaturalari> BelgeHizmetGeliriDagitilanHizmetFaturalari { get; set; }
        public DbSet<EmailEngine> EmailEngine { get; set; }
        public DbSet<EmailEngineEvent> EmailEngineEvent { get; set; }
        public DbSet<EmailEngineEventIndexTakip> EmailEngineEventIndexTakip { get; set; }
        public DbSet<EmailEngineEventSorguParametre> EmailEngineEventSorguParametre { get; set; }
        public DbSet<EmailEngineSorguParametre> EmailEngineSorguParametre { get; set; }
        public DbSet<EmailEngineTimer> EmailEngineTimer { get; set; }
        public DbSet<EmailRaporSorgu> EmailRaporSorgu { get; set; }
        public DbSet<EmailRaporSorguOzelFonksiyon> EmailRaporSorguOzelFonksiyon { get; set; }
        public DbSet<EmailRaporSorguParametre> EmailRaporSorguParametre { get; set; }
        public DbSet<MobilKonumTakip> MobilKonumTakip { get; set; }
        public DbSet<PostaKodlari> PostaKodlari { get; set; }
        public DbSet<DigerEntegrasyonParametreleri> DigerEntegrasyonParametreleri { get; set; }
        public DbSet<KullaniciSession> KullaniciSession { get; set; }
        public DbSet<MalzemeSayimSeriDetaylari> MalzemeSayimSeriDetaylari { get; set; }
        public DbSet<MalzemeBilesenBaglantiMiktar> MalzemeBilesenBaglantiMiktar { get; set; }
        public DbSet<MalzemeBilesenleri> MalzemeBilesenleri { get; set; }
        public DbSet<ProjeAnketSoruCevaplari> ProjeAnketSoruCevaplari { get; set; }
        public DbSet<ProjeAnketSorulari> ProjeAnketSorulari { get; set; }
        public DbSet<ProjeAsamaDurumKodlari> ProjeAsamaDurumKodlari { get; set; }
        public DbSet<ProjeAsamalari> ProjeAsamalari { get; set; }
        public DbSet<ProjeKazanimlari> ProjeKazanimlari { get; set; }
        public DbSet<ProjeKullaniciBaglanti> ProjeKullaniciBaglanti { get; set; }
        public DbSet<TeklifSablonDetaylari> TeklifSablonDetaylari { get; set; }
        public DbSet<TeminatHareketleri> TeminatHareketleri { get; set; }
        public DbSet<Teminatlar> Teminatlar { get; set; }
        public DbSet<TeminatKomisyonlari> TeminatKomisyonlari { get; set; }
        public DbSet<ProjeAsamaAdimYapilanlar> ProjeAsamaAdimYapilanlar { get; set; }
        public DbSet<ProjeBirim> ProjeBirim { get; set; }
        public DbSet<ProjeBirimKullaniciBaglanti> ProjeBirimKullaniciBaglanti { get; set; }
        public DbSet<ProjeDegerKatki> ProjeDegerKatki { get; set; }
        public DbSet<ProjeDegerKatkiBaglanti> ProjeDegerKatkiBaglanti { get; set; }
        public DbSet<UretimKaliteKontrolDetaylari> UretimKaliteKontrolDetaylari { get; set; }
        public DbSet<UretimKaliteKontrolKriterleri> UretimKaliteKontrolKriterleri { get; set; }
        public DbSet<UretimReceteAsamalari> UretimReceteAsamalari { get; set; }
        public DbSet<UretimReceteAsamalariDokumanBelge> UretimReceteAsamalariDokumanBelge { get; set; }
        public DbSet<UretimReceteAsamaResimleri> UretimReceteAsamaResimleri { get; set; }
        public DbSet<ProjeAsamaAdimlari> ProjeAsamaAdimlari { get; set; }
        public DbSet<UretimAsamalari> UretimAsamalari { get; set; }
        public DbSet<UretimAsamalariPersonel> UretimAsamalariPersonel { get; set; }
        public DbSet<UretimIsEmriAsamalari> UretimIsEmriAsamalari { get; set; }
        public DbSet<MakineDurmalari> MakineDurmalari { get; set; }
        public DbSet<UretimKaliteKontrolSonuc> UretimKaliteKontrolSonuc { get; set; }
        public DbSet<UretimKaliteKontrolSonucDetaylari> UretimKaliteKontrolSonucDetaylari { get; set; }
        public DbSet<TvPanel> TvPanel { get; set; }
        public DbSet<TasinmazTipi> TasinmazTipi { get; set; }
        public DbSet<TasinmazDokuman> TasinmazDokuman { get; set; }
        public DbSet<TasinmazResimleri> TasinmazResimleri { get; set; }
        public DbSet<MalzemeResimleriGaleri> MalzemeResimleriGaleri { get; set; }
        public DbSet<SatisSozlesmeleri> SatisSozlesmeleri { get; set; }
        public DbSet<SozlesmeOdemePlani> SozlesmeOdemePlani { get; set; }
        public DbSet<MalzemeUlusalBrmEsleme> MalzemeUlusalBrmEsleme { get; set; }
        public DbSet<UretimSeriLot> UretimSeriLot { get; set; }
        public DbSet<SatisSozlesmeDetaylari> SatisSozlesmeDetaylari { get; set; }
        public DbSet<ProjeAnketSoruBaglanti> ProjeAnketSoruBaglanti { get; set; }
        public DbSet<SozlesmeDigerOdemeAlacaklar> SozlesmeDigerOdemeAlacaklar { get; set; }
        public DbSet<FiyatTipi> FiyatTipi { get; set; }
        public DbSet<CariBankaHesaplari> CariBankaHesaplari { get; set; }
        public DbSet<UretimReceteAsamaOtoKontrolDetaylari> UretimReceteAsamaOtoKontrolDetaylari { get; set; }
        public DbSet<UretimOtoKontrolSonucDetaylari> UretimOtoKontrolSonucDetaylari { get; set; }
        public DbSet<UretimOtoKontrolSonuc> UretimOtoKontrolSonuc { get; set; }
        public DbSet<DepoYuklemeDetaylari> DepoYuklemeDetaylari { get; set; }
        public DbSet<DepoYuklemeFis> DepoYuklemeFis { get; set; }
        public DbSet<ExcelReportEngineOzelFonksiyonlar> ExcelReportEngineOzelFonksiyonlar { get; set; }
        public DbSet<ExcelReportEngineOzelFonksiyonParametre> ExcelReportEngineOzelFonksiyonParametre { get; set; }
        public DbSet<ExcelSiparisSablonu> ExcelSiparisSablonu { get; set; }
        public DbSet<ProjeIcerik> ProjeIcerik { get; set; }
        public DbSet<CariHesapGaleriResimleri> CariHesapGaleriResimleri { get; set; }
        public DbSet<PlasiyerAnketSoruDetay> PlasiyerAnketSoruDetay { get; set; }
        public DbSet<PlasiyerAnketSorulari> PlasiyerAnketSorulari { get; set; }
        public DbSet<PlasiyerSiparisAlamamaNedeni> PlasiyerSiparisAlamamaNedeni { get; set; }
        public DbSet<PlasiyerTahsilatAlamamaNedeni> PlasiyerTahsilatAlamamaNedeni { get; set; }
        public DbSet<MuhasebelestirmeAyar> MuhasebelestirmeAyar { get; set; }
        public DbSet<BelgeDetayDepozito> BelgeDetayDepozito { get; set; }
        public DbSet<BelgeDetayFarkHizmetYansitmaGelirleri> BelgeDetayFarkHizmetYansitmaGelirleri { get; set; }
        public DbSet<VarlikEmtia> VarlikEmtia { get; set; }
        public DbSet<VarlikEmtiaHareketleri> VarlikEmtiaHareketleri { get; set; }
        public DbSet<BankaEntegrasyonHareketleri> BankaEntegrasyonHareketleri { get; set; }
        public DbSet<TalepDegisiklikleri> TalepDegisiklikleri { get; set; }
        public DbSet<EntegraAyarlari> EntegraAyarlari { get; set; }
        public DbSet<EfaturaOzelKodAciklamaEsleme> EfaturaOzelKodAciklamaEsleme { get; set; }
        public DbSet<EIrsaliyeYanitDetaylari> EIrsaliyeYanitDetaylari { get; set; }
        public DbSet<EIrsaliyeYaniti> EIrsaliyeYaniti { get; set; }
        public DbSet<BankaHareketleriCanliTemp> BankaHareketleriCanliTemp { get; set; }
        public DbSet<BankaHareketCanliTempOb> BankaHareketCanliTempOb { get; set; }
        public DbSet<BankaHareketEslemeBaglantisi> BankaHareketEslemeBaglantisi { get; set; }
        public DbSet<BankaHareketEslemeBaglantisiEtiketleri> BankaHareketEslemeBaglantisiEtiketleri { get; set; }
        public DbSet<ST_TABLO_KAMPANYA> ST_TABLO_KAMPANYA { get; set; }
        public DbSet<ST_TABLO_KAMPANYAALTERNATIFKALEM> ST_TABLO_KAMPANYAALTERNATIFKALEM { get; set; }
        public DbSet<ST_TABLO_KAMPANYACARILER> ST_TABLO_KAMPANYACARILER { get; set; }
        public DbSet<ST_TABLO_KAMPANYADETAY> ST_TABLO_KAMPANYADETAY { get; set; }
        public DbSet<ST_TABLO_KAMPANYAPLASIYERKOTA> ST_TABLO_KAMPANYAPLASIYERKOTA { get; set; }
        public DbSet<IsTanimlari> IsTanimlari { get; set; }
        public DbSet<OzelRehber> OzelRehber { get; set; }
        public DbSet<OzelRehberParametre> OzelRehberParametre { get; set; }
        public DbSet<LogHataBilgi> LogHataBilgi { get; set; }
        public DbSet<IsTanimTipleri> IsTanimTipleri { get; set; }
        public DbSet<IsTanimDokuman> IsTanimDokuman { get; set; }
        public DbSet<IsTanimResimleri> IsTanimResimleri { get; set; }
        public DbSet<BelgeDetayVaryantlar> BelgeDetayVaryantlar { get; set; }
        public DbSet<MalzemeVaryantTablosu> MalzemeVaryantTablosu { get; set; }
        public DbSet<VaryantDetaylari> VaryantDetaylari { get; set; }
        public DbSet<VaryantTanimlari> VaryantTanimlari { get; set; }
        public DbSet<IsTanimDetaylari> IsTanimDetaylari { get; set; }
        public DbSet<IsTanimTipAsamalari> IsTanimTipAsamalari { get; set; }
        public DbSet<BankaHesaplariCanli> BankaHesaplariCanli { get; set; }
        public DbSet<DepoAdresBloklar> DepoAdresBloklar { get; set; }
        public DbSet<DepoAdresBolumleri> DepoAdresBolumleri { get; set; }
        public DbSet<DepoAdresKatlar> DepoAdresKatlar { get; set; }
        public DbSet<DepoAdresRaflar> DepoAdresRaflar { get; set; }
        public DbSet<MalzemeSayimDetayMobilGelen> MalzemeSayimDetayMobilGelen { get; set; }
        public DbSet<PerakendeYazicilar> PerakendeYazicilar { get; set; }
        public DbSet<Chat> Chat { get; set; }
        public DbSet<HizmetSozlesmeleri> HizmetSozlesmeleri { get; set; }
        public DbSet<HizmetSozlesmeMalzemeler> HizmetSozlesmeMalzemeler { get; set; }
        public DbSet<HizmetSozlesmePeryot> HizmetSozlesmePeryot { get; set; }
        public DbSet<DekontFisleri> DekontFisleri { get; set; }
        public DbSet<DekontHareketleri> DekontHareketleri { get; set; }
        public DbSet<UrunAgaciDetaylari> UrunAgaciDetaylari { get; set; }
        public DbSet<HalOperasyonFisDetaylari> HalOperasyonFisDetaylari { get; set; }
        public DbSet<HalOperasyonFisDetaylariSarfMalz> HalOperasyonFisDetaylariSarfMalz { get; set; }
        public DbSet<HalOperasyonFisDetaySevkPaletler> HalOperasyonFisDetaySevkPaletler { get; set; }
        public DbSet<HalOperasyonFisleri> HalOperasyonFisleri { get; set; }
        public DbSet<HalOperasyonFisDetayAlimPaletler> HalOperasyonFisDetayAlimPaletler { get; set; }
        public DbSet<HksBelgeTipleri> HksBelgeTipleri { get; set; }
        public DbSet<HksBildirimSifatlari> HksBildirimSifatlari { get; set; }
        public DbSet<HksBildirimTurleri> HksBildirimTurleri { get; set; }
        public DbSet<HksUretimSekilleri> HksUretimSekilleri { get; set; }
        public DbSet<HksUrunCinsleri> HksUrunCinsleri { get; set; }
        public DbSet<HksUrunler> HksUrunler { get; set; }
        public DbSet<HksBildirimcininYaptigiBildirimler> HksBildirimcininYaptigiBildirimler { get; set; }
        public DbSet<HksBildirimciyeYapilanBildirimler> HksBildirimciyeYapilanBildirimler { get; set; }
        public DbSet<HksUrunMiktarBirimleri> HksUrunMiktarBirimleri { get; set; }
        /// <summary>
        /// Cariler is typed by the entity class Cari, so Set&lt;Cari&gt;() and
        /// ChangeTracker.Entries&lt;Cari&gt;() reach the same entities as this property.
        /// </summary>
        public DbSet<Cari> Cariler { get; set; }
        public DbSet<UrunAgaclari> UrunAgaclari { get; set; }
        public DbSet<SerbestRaporSorgulari> SerbestRaporSorgulari { get; set; }
        public DbSet<SerbestRaporSorguParametre> SerbestRaporSorguParametre { get; set; }
        public DbSet<SerbestRaporlar> SerbestRaporlar { get; set; }
        public DbSet<UretimDetaylariMasraflar> UretimDetaylariMasraflar { get; set; }
        public DbSet<MalzemeSayimDetayMobilYenidenSayilacak> MalzemeSayimDetayMobilYenidenSayilacak { get; set; }
        public DbSet<MalzemeSayimDonemSonuDuzeltme> MalzemeSayimDonemSonuDuzeltme { get; set; }
        public DbSet<MalzemeSayimDonemSonuStokKayit> MalzemeSayimDonemSonuStokKayit { get; set; }
        public DbSet<UretimAgaciMasrafMerkeziBaglanti> UretimAgaciMasrafMerkeziBaglanti { get; set; }
        public DbSet<MuhasebeBaglantiKodlari> MuhasebeBaglantiKodlari { get; set; }
        public DbSet<Talepler> Talepler { get; set; }
        public DbSet<ButceTanimlari> ButceTanimlari { get; set; }
        public DbSet<ButceSerbestHareket> ButceSerbestHareket { get; set; }
        public DbSet<UretimOperasyonlari> UretimOperasyonlari { get; set; }
        public DbSet<UretimOperasyonMakineTezgahBaglanti> UretimOperasyonMakineTezgahBaglanti { get; set; }
        public DbSet<UrunAgacOperasyonlari> UrunAgacOperasyonlari { get; set; }
        public DbSet<UrunAgacIsemirleri> UrunAgacIsemirleri { get; set; }
        public DbSet<SentosAyarlari> SentosAyarlari { get; set; }
        public DbSet<UrunAgacIsemirleriOperasyonlari> UrunAgacIsemirleriOperasyonlari { get; set; }
        public DbSet<MuhasebeGelirTablosuKayitlari> MuhasebeGelirTablosuKayitlari { get; set; }
        public DbSet<MuhasebeYansitmaTanimlari> MuhasebeYansitmaTanimlari { get; set; }
        public DbSet<LantekIsListesi> LantekIsListesi { get; set; }
        public DbSet<B2bUsers> B2bUsers { get; set; }
        public DbSet<LantekIsYerlesim> LantekIsYerlesim { get; set; }
        public DbSet<BankaCanliEntegrasyonLoglari> BankaCanliEntegrasyonLoglari { get; set; }
        public DbSet<MalzemeMusteriKodu> MalzemeMusteriKodu { get; set; }
        public DbSet<PerakendeGunSonu> PerakendeGunSonu { get; set; }
        public DbSet<SicilKartHareketleri> SicilKartHareketleri { get; set; }
        public DbSet<SicilKartlari> SicilKartlari { get; set; }
        public DbSet<SicilKartResimleri> SicilKartResimleri { get; set; }
        public DbSet<KooperatifOdemeTipleri> KooperatifOdemeTipleri { get; set; }
        public DbSet<SicilKartGruplari> SicilKartGruplari { get; set; }
        public DbSet<SicilKartlariAile> SicilKartlariAile { get; set; }
        public DbSet<KullaniciYetkiKodlari> KullaniciYetkiKodlari { get; set; }
        public DbSet<YetkiKodlari> YetkiKodlari { get; set; }
        public DbSet<CariVadeFarkiHesaplamaKalemleri> CariVadeFarkiHesaplamaKalemleri { get; set; }
        public DbSet<FiyatSozlesmeCariBaglanti> FiyatSozlesmeCariBaglanti { get; set; }
        /// <summary>
        /// FİyatSozlesmeDetaylari starts with a dotted capital İ while the neighbouring
        /// FiyatSozlesmeCariBaglanti and FiyatSozlesmeleri use a plain I, so a text search for
        /// FiyatSozlesme misses this member and its entity type.
        /// </summary>
        public DbSet<FİyatSozlesmeDetaylari> FİyatSozlesmeDetaylari { get; set; }
        public DbSet<FiyatSozlesmeleri> FiyatSozlesmeleri { get; set; }
        public DbSet<IsTakibiBaslaBitir> IsTakibiBaslaBitir { get; set; }
        public DbSet<SicilKartTopluFisler> SicilKartTopluFisler { get; set; }
        public DbSet<SicilKartTopluFisDetaylari> SicilKartTopluFisDetaylari { get; set; }
        public DbSet<BtoBBildirimleri> BtoBBildirimleri { get; set; }
        public DbSet<BtoBSlaytlari> BtoBSlaytlari { get; set; }
        public DbSet<DepoAdresUrunYerleriListesi> DepoAdresUrunYerleriListesi { get; set; }
        public DbSet<UrunAgacIsemirleriOperasyonlariUretimleri> UrunAgacIsemirleriOperasyonlariUretimleri { get; set; }
        public DbSet<ClientKayitlari> ClientKayitlari { get; set; }
        public DbSet<IstasyonVardiya> IstasyonVardiya { get; set; }
        public DbSet<IstasyonVardiyaDetay> IstasyonVardiyaDetay { get; set; }
        public DbSet<IstasyonVardiyaGelirleri> IstasyonVardiyaGelirleri { get; set; }
        public DbSet<IstasyonVardiyaGiderleri> IstasyonVardiyaGiderleri { get; set; }
        public DbSet<RSItems> RSItems { get; set; }
        public DbSet<RSProject> RSProject { get; set; }
        public DbSet<IstasyonVardiyaVeresiye> IstasyonVardiyaVeresiye { get; set; }
        public DbSet<RsPos> RsPos { get; set; }
        public DbSet<RsDokuman> RsDokuman { get; set; }
        public DbSet<RsPosUretimler> RsPosUretimler { get; set; }
        public DbSet<RsPosUretimPersonel> RsPosUretimPersonel { get; set; }
        public DbSet<IstasyonPompaSerbestHareketler> IstasyonPompaSerbestHareketler { get; set; }
        public DbSet<IstasyonPompaTanimlari> IstasyonPompaTanimlari { get; set; }
        public DbSet<PerakendeOdemeTipleri> PerakendeOdemeTipleri { get; set; }
        public DbSet<IstasyonVardiyaPersonel> IstasyonVardiyaPersonel { get; set; }
        public DbSet<BelgeParcaliTahsilatlari> BelgeParcaliTahsilatlari { get; set; }
        public DbSet<CrmGorusmeAksiyon> CrmGorusmeAksiyon { get; set; }
        public DbSet<PerakendeGelenBelgeDetaylari> PerakendeGelenBelgeDetaylari { get; set; }
        public DbSet<PerakendeGelenBelgeler> PerakendeGelenBelgeler { get; set; }
        public DbSet<PerakedenGelenBelgeTahsilati> PerakedenGelenBelgeTahsilati { get; set; }
        public DbSet<TalepTeklifleri> TalepTeklifleri { get; set; }
        public DbSet<TBL_DEPO_LOTHAREKET> TBL_DEPO_LOTHAREKET { get; set; }
        public DbSet<B2B_TABLO_LOGLAR> B2B_TABLO_LOGLAR { get; set; }
        public DbSet<B2B_TABLO_LOGLARHATA> B2B_TABLO_LOGLARHATA { get; set; }
        public DbSet<KantarTartimKarisim> KantarTartimKarisim { get; set; }
        public DbSet<EnflasyonYiUfeTablosu> EnflasyonYiUfeTablosu { get; set; }
        public DbSet<MenuKisaKodlar> MenuKisaKodlar { get; set; }
        public DbSet<MuhasebeEnflasyonDuzeltmeTakibi> MuhasebeEnflasyonDuzeltmeTakibi { get; set; }
        public DbSet<AciklamaTemplate> AciklamaTemplate { get; set; }
        public DbSet<PanaromaParametre> PanaromaParametre { get; set; }
        public DbSet<UretimReceteCikanYanUrunler> UretimReceteCikanYanUrunler { get; set; }
        public DbSet<RestaurantAdisyonDetay> RestaurantAdisyonDetay { get; set; }
        public DbSet<RestaurantAdisyonlar> RestaurantAdisyonlar { get; set; }
        public DbSet<RestaurantAdisyonOdeme> RestaurantAdisyonOdeme { get; set; }
        public DbSet<RestaurantMasalar> RestaurantMasalar { get; set; }
        public DbSet<RestaurantParametreleri> RestaurantParametreleri { get; set; }
        public DbSet<B2BSepet> B2BSepet { get; set; }
        public DbSet<B2BSepetDetaylari> B2BSepetDetaylari { get; set; }
        public DbSet<MalzemeBasitRecete> MalzemeBasitRecete { get; set; }
        public DbSet<RestaurantAdisyonTemp> RestaurantAdisyonTemp { get; set; }
        public DbSet<UretimOperasyonlariMaliyet> UretimOperasyonlariMaliyet { get; set; }
        public DbSet<UruniMaliyetAgaclari> UruniMaliyetAgaclari { get; set; }
        public DbSet<UrunMaliyetAgacDetaylari> UrunMaliyetAgacDetaylari { get; set; }
        public DbSet<UrunMaliyetAgacDetayOperasyonlari> UrunMaliyetAgacDetayOperasyonlari { get; set; }
        public DbSet<RestaurantYazicilar> RestaurantYazicilar { get; set; }
        public DbSet<RestaurantYazdirmalari> RestaurantYazdirmalari { get; set; }
        public DbSet<PerakendeTahsilatKasaFarklari> PerakendeTahsilatKasaFarklari { get; set; }
        public DbSet<B2bUserCariBaglanti> B2bUserCariBaglanti { get; set; }
        public DbSet<EntegrasyonMayaParametre> EntegrasyonMayaParametre { get; set; }
        public DbSet<CekParcalama> CekParcalama { get; set; }
        public DbSet<SenetParcalama> SenetParcalama { get; set; }
        public DbSet<RestaurantOdemeGorevleri> RestaurantOdemeGorevleri { get; set; }
        public DbSet<BankaEftHavaleParcalama> BankaEftHavaleParcalama { get; set; }
        public DbSet<RestaurantAdisyonKalemSilme> RestaurantAdisyonKalemSilme { get; set; }
        public DbSet<BankaDbsKayitlari> BankaDbsKayitlari { get; set; }
        public DbSet<CariOzelHesapParametre> CariOzelHesapParametre { get; set; }
        public DbSet<RiskAnalizDetayi> RiskAnalizDetayi { get; set; }
        public DbSet<RiskAnalizTakibi> RiskAnalizTakibi { get; set; }
        public DbSet<BankaDbsTanimlari> BankaDbsTanimlari { get; set; }
        public DbSet<KantarYerleri> KantarYerleri { get; set; }
        public DbSet<IsTanimAsamalari> IsTanimAsamalari { get; set; }
        public DbSet<MalzemeKarmaKoliDetaylari> MalzemeKarmaKoliDetaylari { get; set; }
        public DbSet<MalzemeAlternatifKodlari> MalzemeAlternatifKodlari { get; set; }
        public DbSet<MalzemeTedarikciListesi> MalzemeTedarikciListesi { get; set; }
        public DbSet<UrunAgaciMaliyetGecmisi> UrunAgaciMaliyetGecmisi { get; set; }
        public DbSet<DemirbasFaydaliOmur> DemirbasFaydaliOmur { get; set; }
        public DbSet<GenelIstekTalepAksiyonlari> GenelIstekTalepAksiyonlari { get; set; }
        public DbSet<GenelIstekTalepler> GenelIstekTalepler { get; set; }
        public DbSet<PersonelBMeslekKodlari> PersonelBMeslekKodlari { get; set; }
        public DbSet<SirketBankaHesaplari> SirketBankaHesaplari { get; set; }
        public DbSet<TodoList> TodoList { get; set; }
        public DbSet<TodolistAksiyonlari> TodolistAksiyonlari { get; set; }
        public DbSet<Mesajlar> Mesajlar { get; set; }
        public DbSet<MaliMusavirler> MaliMusavirler { get; set; }
        public DbSet<KullaniciMenuKullanimi> KullaniciMenuKullanimi { get; set; }
        public DbSet<EAdisyon> EAdisyon { get; set; }
        public DbSet<DestekTalepAksiyonlari> DestekTalepAksiyonlari { get; set; }
        public DbSet<DestekTalepleri> DestekTalepleri { get; set; }
        public DbSet<VergiDairesiKodlari> VergiDairesiKodlari { get; set; }
        public DbSet<BeyannameAyarlari> BeyannameAyarlari { get; set; }
        public DbSet<TeknikServisFisiDokumanBelge> TeknikServisFisiDokumanBelge { get; set; }
        public DbSet<TeknikServisFisGaleriResimleri> TeknikServisFisGaleriResimleri { get; set; }
        public DbSet<TalepDokuman> TalepDokuman { get; set; }
        public DbSet<TalepKanali> TalepKanali { get; set; }
        public DbSet<TalepTipleri> TalepTipleri { get; set; }
        public DbSet<DemirbasYenidenDegerleme> DemirbasYenidenDegerleme { get; set; }
        public DbSet<FaizOranlari> FaizOranlari { get; set; }
        public DbSet<RestaurantPaketMusterileri> RestaurantPaketMusterileri { get; set; }
        public DbSet<LantekYeniJobList> LantekYeniJobList { get; set; }
        public DbSet<LantekYeniSacList> LantekYeniSacList { get; set; }
        public DbSet<RestaurantOdemeTipleri> RestaurantOdemeTipleri { get; set; }
        public DbSet<VarlikEmtiaKurlari> VarlikEmtiaKurlari { get; set; }
        public DbSet<BelgeHizmetDagitmaSatisa> BelgeHizmetDagitmaSatisa { get; set; }
        public DbSet<BelgeHizmetGeliriDagitilanHizmetFaturalariSatisaYansiyan> BelgeHizmetGeliriDagitilanHizmetFaturalariSatisaYansiyan { get; set; }
        public DbSet<BelgeHizmetGeliriSatisaYansitma> BelgeHizmetGeliriSatisaYansitma { get; set; }
        public DbSet<IsTanimDurumlari> IsTanimDurumlari { get; set; }
        public DbSet<MalzemeBasitOperasyon> MalzemeBasitOperasyon { get; set; }
        public DbSet<ST_TABLO_ALIMKOSUL> ST_TABLO_ALIMKOSUL { get; set; }
        public DbSet<ST_TABLO_ALIMKOSULCARILER> ST_TABLO_ALIMKOSULCARILER { get; set; }
        public DbSet<ST_TABLO_ALIMKOSULDETAY> ST_TABLO_ALIMKOSULDETAY { get; set; }
        public DbSet<ST_TABLO_ALIMKOSULHARICCARILER> ST_TABLO_ALIMKOSULHARICCARILER { get; set; }
        public DbSet<MalzemeBirimlerDinamik> MalzemeBirimlerDinamik { get; set; }
        public DbSet<InsaatImalatlari> InsaatImalatlari { get; set; }
        public DbSet<InsaatImalatTurleri> InsaatImalatTurleri { get; set; }
        public DbSet<CariOdemeTahsilatAksiyonlari> CariOdemeTahsilatAksiyonlari { get; set; }
        public DbSet<CariOdemeTahsilatAksiyonDetaylari> CariOdemeTahsilatAksiyonDetaylari { get; set; }
        public DbSet<GorevZamaniSonCalisma> GorevZamaniSonCalisma { get; set; }
        public DbSet<ButceOdemeTahsilatTahminleri> ButceOdemeTahsilatTahminleri { get; set; }
        public DbSet<SmsLogs> SmsLogs { get; set; }
        public DbSet<MuhtasarArgeTanimlari> MuhtasarArgeTanimlari { get; set; }
        public DbSet<PersonelIsYeriBolumleri> PersonelIsYeriBolumleri { get; set; }
        public DbSet<PersonelIsYerleri> PersonelIsYerleri { get; set; }
        public DbSet<PersonelKanunTanimlari> PersonelKanunTanimlari { get; set; }
        public DbSet<PersonelSigortaKodlari> PersonelSigortaKodlari { get; set; }
        public DbSet<PersonelSSKGrupKodlari> PersonelSSKGrupKodlari { get; set; }
        public DbSet<TeknolojiBolgeleri> TeknolojiBolgeleri { get; set; }
        public DbSet<MalzemeAksesuarSarfEkMalzemeler> MalzemeAksesuarSarfEkMalzemeler { get; set; }
        public DbSet<UretimHatTanimlari> UretimHatTanimlari { get; set; }
        public DbSet<UrunAgacUretimHatti> UrunAgacUretimHatti { get; set; }
        public DbSet<UrunAgacUretimHattiMalzemeGc> UrunAgacUretimHattiMalzemeGc { get; set; }
        public DbSet<UrunAgacUretimHattiOperasyon> UrunAgacUretimHattiOperasyon { get; set; }
        public DbSet<MalzemeOzellikOpsiyon> MalzemeOzellikOpsiyon { get; set; }
        public DbSet<MalzemeOzellikOpsiyonDetayi> MalzemeOzellikOpsiyonDetayi { get; set; }
        public DbSet<MalzemeOzellikOpsiyonSetDetayi> MalzemeOzellikOpsiyonSetDetayi { get; set; }
        public DbSet<MalzemeOzellikOpsiyonSetleri> MalzemeOzellikOpsiyonSetleri { get; set; }
        public DbSet<MalzemeOzellikOpsiyonSetGrubu> MalzemeOzellikOpsiyonSetGrubu { get; set; }
        public DbSet<MalzemeSeriNumaralari> MalzemeSeriNumaralari { get; set; }
        public DbSet<MalzemeSeriNumaraOzellikOpsiyon> MalzemeSeriNumaraOzellikOpsiyon { get; set; }
        public DbSet<PersonelDevamKontrolKonumlari> PersonelDevamKontrolKonumlari { get; set; }
        public DbSet<PersonelDevamKontrolMerkezKayitlari> PersonelDevamKontrolMerkezKayitlari { get; set; }
        public DbSet<PersonelTalepleri> PersonelTalepleri { get; set; }
        public DbSet<PersonelYillikIzınHakedisi> PersonelYillikIzınHakedisi { get; set; }
        public DbSet<MalzemeSvgSemaMalzemeAtamasi> MalzemeSvgSemaMalzemeAtamasi { get; set; }
        public DbSet<MalzemePaketlemeDetaylari> MalzemePaketlemeDetaylari { get; set; }
        public DbSet<MalzemePaketlemeleri> MalzemePaketlemeleri { get; set; }
        public DbSet<IsIstasyonlari> IsIstasyonlari { get; set; }
        public DbSet<FasonHareketleri> FasonHareketleri { get; set; }
        public DbSet<FasonTakibi> FasonTakibi { get; set; }
        public DbSet<UretimPlanlamaTalepleri> UretimPlanlamaTalepleri { get; set; }
        public DbSet<UretimPlanlama> UretimPlanlama { get; set; }
        public DbSet<UrunAgacIsemirDetaylari> UrunAgacIsemirDetaylari { get; set; }
        public DbSet<MalzemeMrpDonemselPlanlama> MalzemeMrpDonemselPlanlama { get; set; }
        public DbSet<PersonelPuantajOnayDetay> PersonelPuantajOnayDetay { get; set; }
        public DbSet<PersonelPuantajOnayli> PersonelPuantajOnayli { get; set; }
        public DbSet<ResmiTatil> ResmiTatil { get; set; }
        public DbSet<CrmFirsatlar> CrmFirsatlar { get; set; }
        public DbSet<AntrepoTransferTakipKodlari> AntrepoTransferTakipKodlari { get; set; }
        public DbSet<DisTicaretIhracatMasrafYansitma> DisTicaretIhracatMasrafYansitma { get; set; }
        public DbSet<DisTicaretIthalatMasrafYansitma> DisTicaretIthalatMasrafYansitma { get; set; }
        public DbSet<Sonkullaninanlar> Sonkullaninanlar { get; set; }
        public DbSet<PersonelEkKazancTanimlari> PersonelEkKazancTanimlari { get; set; }
        public DbSet<PersonelEkKazancTutarlari> PersonelEkKazancTutarlari { get; set; }
        public DbSet<PersonelKesintiTutarlari> PersonelKesintiTutarlari { get; set; }
        public DbSet<PersonelTakvimliPuantajDetay> PersonelTakvimliPuantajDetay { get; set; }
        public DbSet<KaliteKontrolUretimUrunAgaciEmirleri> KaliteKontrolUretimUrunAgaciEmirleri { get; set; }
        public DbSet<KaliteKontrolSonucDetaylariUrunAgaciIsemri> KaliteKontrolSonucDetaylariUrunAgaciIsemri { get; set; }
        public DbSet<EarsivGelen> EarsivGelen { get; set; }
        public DbSet<BelgeDetaySeriler> BelgeDetaySeriler { get; set; }
        public DbSet<BelgeDetaySeriTemp> BelgeDetaySeriTemp { get; set; }
        public DbSet<PersonelKesintiler> PersonelKesintiler { get; set; }
        public DbSet<LotluSiparisKesimPlanlama> LotluSiparisKesimPlanlama { get; set; }
        public DbSet<BankaLeasingFaizOranlari> BankaLeasingFaizOranlari { get; set; }
        public DbSet<Akreditifler> Akreditifler { get; set; }
        public DbSet<AkreditifOdemePlani> AkreditifOdemePlani { get; set; }
        public DbSet<HarcirahHCetveliYurtIci> HarcirahHCetveliYurtIci { get; set; }
        public DbSet<HarcirahKonaklamaKatsayi> HarcirahKonaklamaKatsayi { get; set; }
        public DbSet<HarcirahYurtDisiLimit> HarcirahYurtDisiLimit { get; set; }
        public DbSet<PersonelHarcirahHareket> PersonelHarcirahHareket { get; set; }
        public DbSet<CrmOdemeLinkleri> CrmOdemeLinkleri { get; set; }
        public DbSet<MuhasebeBaglantiKodlariCekSenet> MuhasebeBaglantiKodlariCekSenet { get; set; }
        public DbSet<KullaniciYetkiGruplari> KullaniciYetkiGruplari { get; set; }
        public DbSet<PaketlemeDetaylari> PaketlemeDetaylari { get; set; }
        public DbSet<PaketlemeListesi> PaketlemeListesi { get; set; }
        public DbSet<PersonelEkKazancHareketleri> PersonelEkKazancHareketleri { get; set; }
        public DbSet<PersonelKesintiHareketleri> PersonelKesintiHareketleri { get; set; }
        public DbSet<MenuSemasi> MenuSemasi { get; set; }
        public DbSet<DasboardLayoutKlasorleri> DasboardLayoutKlasorleri { get; set; }
        public DbSet<PlakaGecisLog> PlakaGecisLog { get; set; }
        public DbSet<PlakaKameralar> PlakaKameralar { get; set; }
        public DbSet<PlakaKayitliAraclar> PlakaKayitliAraclar { get; set; }
        public DbSet<PlakaOkumalar> PlakaOkumalar { get; set; }
        public DbSet<PlakaSistemAyarlari> PlakaSistemAyarlari { get; set; }
        public DbSet<KullaniciMenuSemaYetkisi> KullaniciMenuSemaYetkisi { get; set; }
        public DbSet<RestaurantRezervasyonBildirimleri> RestaurantRezervasyonBildirimleri { get; set; }
        public DbSet<RestaurantRezervasyonCakismalari> RestaurantRezervasyonCakismalari { get; set; }
        public DbSet<RestaurantRezervasyonDurumGecmisi> RestaurantRezervasyonDurumGecmisi { get; set; }
        public DbSet<RestaurantRezervasyonGorevleri> RestaurantRezervasyonGorevleri { get; set; }
        public DbSet<RestaurantRezervasyonlari> RestaurantRezervasyonlari { get; set; }
        public DbSet<RestaurantRezervasyonMusterileri> RestaurantRezervasyonMusterileri { get; set; }
        public DbSet<RestaurantRezervasyonTeyitleri> RestaurantRezervasyonTeyitleri { get; set; }
        public DbSet<MuhasebeBeyannameler> MuhasebeBeyannameler { get; set; }
        public DbSet<UrunAgaciOperasyonDokumanBelge> UrunAgaciOperasyonDokumanBelge { get; set; }
        public DbSet<UrunAgaciOperasyonResimleri> UrunAgaciOperasyonResimleri { get; set; }
        public DbSet<EntegrasyonNextrackParametre> EntegrasyonNextrackParametre { get; set; }
        public DbSet<ExcelSiparisAktarimHavuzDetayi> ExcelSiparisAktarimHavuzDetayi { get; set; }
        public DbSet<ExcelSiparisAktarimHavuzKaydi> ExcelSiparisAktarimHavuzKaydi { get; set; }
        public DbSet<DataKodParametre> DataKodParametre { get; set; }
        public DbSet<PlanliOdemeDetayi> PlanliOdemeDetayi { get; set; }
        public DbSet<PlanliOdemeFisi> PlanliOdemeFisi { get; set; }
        public DbSet<KrediKartiKesinlesmisOdemeler> KrediKartiKesinlesmisOdemeler { get; set; }
        public DbSet<EticaretEntegrasyonAyarlari> EticaretEntegrasyonAyarlari { get; set; }
        public DbSet<KasaDevirOnayliTutarlar> KasaDevirOnayliTutarlar { get; set; }
        public DbSet<EmanetTakibiKasaBanka> EmanetTakibiKasaBanka { get; set; }
        public DbSet<BankaDevirOnayliTutarlar> BankaDevirOnayliTutarlar { get; set; }
        public DbSet<Kullanicilar> Kullanicilar { get; set; }
        public DbSet<DashboardYetkileri> DashboardYetkileri { get; set; }
        public DbSet<MerchChecklist> MerchChecklist { get; set; }
        public DbSet<MerchChecklistSablon> MerchChecklistSablon { get; set; }
        public DbSet<MerchPlanlama> MerchPlanlama { get; set; }
        public DbSet<MerchZiyaret> MerchZiyaret { get; set; }
        public DbSet<IndirimTalepOnayDetaylari> IndirimTalepOnayDetaylari { get; set; }
        public DbSet<IndirimTalepOnaylari> IndirimTalepOnaylari { get; set; }
        public DbSet<IadeTalepOnayDetaylari> IadeTalepOnayDetaylari { get; set; }
        /// <summary>
        /// The list of sets ends here. A set property is only needed for querying through a named
        /// member, since Set&lt;T&gt;() returns the set for any entity type in the model, listed
        /// here or not.
        /// </summary>
        public DbSet<IadeTalepOnaylari> IadeTalepOnaylari { get; set; }

        /// <summary>
        /// The lock check runs before the base call, so when KasaGecmisiKilitKontrolEt throws, no
        /// insert, update or delete of any entity type in this save is sent to the database. Writes
        /// to other sets made in the same save are held back with the KasaFisi rows.
        /// </summary>
        public override int SaveChanges()
        {
            // Değiştirilen/eklenen/silinen KasaFisi kayıtlarında kilit tarihi kontrolü yap
            KasaGecmisiKilitKontrolEt();
            // Reached only after every KasaFisi entry has passed; base.SaveChanges returns the
            // number of state entries written. When the check throws instead, the tracked entries
            // keep their Added, Modified or Deleted state, so calling SaveChanges again on the
            // same context throws again until those entries are reverted or detached.
            return base.SaveChanges();
        }

        /// <summary>
        /// Change Tracker'ı tarar, değişen KasaFisi kayıtlarının UPDATE/INSERT/DELETE
        /// hedefi tarihin kilitli dönemine düşüyorsa SaveChanges'ı engeller.
        /// Ayrıca modified kaydın EKSKI değerlerini kontrol eder — yani tarih kilitli
        /// dönemdeyken yapılan UPDATE ile bile bir diğer kilitli tarihten tarihçeyi
        /// silmeyi engeller.
        /// </summary>
        private void KasaGecmisiKilitKontrolEt()
        {
            // ChangeTracker.Entries runs change detection first when automatic detection is on,
            // which is the DbContext default, so edits made directly on tracked KasaFisi objects
            // appear as Modified here even though nothing marked them. ToList takes a snapshot, so
            // the loop below works on a fixed list while KasaFisiTarihKilitliMi later queries the
            // change tracker and the database.
            var modifiedEntries = ChangeTracker.Entries<KasaFisi>()
                .Where(e => e.State == System.Data.Entity.EntityState.Modified
                         || e.State == System.Data.Entity.EntityState.Deleted
                         || e.State == System.Data.Entity.EntityState.Added)
                .ToList();

            // With no KasaFisi being written, nothing is queried and nothing is thrown, so saves
            // that only touch other entity types pay no extra cost here; Unchanged entries were
            // already filtered out above.
            if (modifiedEntries.Count == 0)
                return;

            // Kasa bazında kilit tarihini tekrar tekrar sorgulamamak için cache
            var kilitCache = new System.Collections.Generic.Dictionary<int, DateTime?>();

            // Each entry leads to one or two calls to KasaFisiTarihKilitliMi, and the first call
            // that finds a locked date throws, ending both the loop and the save; entries after it
            // are not checked. Example: three modified entries on KasaId 3 produce six checks, but
            // only the first queries kasa 3's KilitTarihi and the other five read it from
            // kilitCache.
            foreach (var entry in modifiedEntries)
            {
                // A row being added has no stored version yet, so only the values it will be
                // inserted with are checked. A KasaFisi added with a null KasaId or a null Tarih
                // passes, because KasaFisiTarihKilitliMi returns without checking either case.
                if (entry.State == System.Data.Entity.EntityState.Added)
                {
                    // Yeni kayıt ekleme — yeni tarih kilitli dönemde olmamalı
                    KasaFisiTarihKilitliMi(entry.Entity.KasaId, entry.Entity.Tarih, kilitCache);
                    // Entity Framework does not allow OriginalValues for an entity in the Added
                    // state and throws InvalidOperationException, so this continue is what keeps
                    // added rows away from the original-value reads further down.
                    continue;
                }

                // For a Deleted entry the entity still carries the values it was loaded or last
                // set with, which may have been edited in memory. The original values identify
                // the stored row being removed, so both decide whether the deletion is allowed.
                if (entry.State == System.Data.Entity.EntityState.Deleted)
                {
                    // Silme — eski tarih kilitli dönemde olmamalı
                    KasaFisiTarihKilitliMi(entry.Entity.KasaId, entry.Entity.Tarih, kilitCache);
                    // Entity Framework does not allow CurrentValues for an entity in the Deleted
                    // state, which is why the call above reads the object's properties directly,
                    // while OriginalValues stays readable and returns the values the entry was
                    // tracked with. GetValue<int?> and GetValue<DateTime?> pass a stored null
                    // through, and KasaFisiTarihKilitliMi treats a null KasaId or Tarih as nothing
                    // to check, so such a row can be deleted whatever the lock dates are.
                    KasaFisiTarihKilitliMi(entry.OriginalValues.GetValue<int?>("KasaId"),
                        entry.OriginalValues.GetValue<DateTime?>("Tarih"), kilitCache);
                    // This continue skips the Modified checks below. For a deleted row, the
                    // values checked just above already describe the stored record.
                    continue;
                }

                // Modified — hem eski hem yeni değerler kontrol edilmeli
                // Yeni değerlerden kontrol (yeni tarih veya yeni kasa kilitli dönemse reddet)
                KasaFisiTarihKilitliMi(entry.Entity.KasaId, entry.Entity.Tarih, kilitCache);

                // Eski değerlerden kontrol — kilitli dönemdeki bir kaydın
                // KasaId veya Tarih'ini değiştirip kilitsiz ayda göstermeye çalışmayı engeller
                var orjKasaIdRaw = entry.OriginalValues["KasaId"];
                // Both original values are read by property name string, here and in the Deleted
                // branch above, so renaming KasaId or Tarih on KasaFisi breaks these lookups only
                // at run time. The indexer returns object, which is why the two values are
                // converted below instead of being read as typed values.
                var orjTarihRaw = entry.OriginalValues["Tarih"];

                // A null or DBNull original KasaId becomes null, which makes the original-values
                // check skip; any other value goes through Convert.ToInt32. Example: a row moved
                // from KasaId 4 to KasaId 7 is checked once against kasa 7's lock with its new
                // values and once against kasa 4's lock with its original values, so it passes
                // only if neither lock covers the date in question.
                int? orjKasaId = orjKasaIdRaw != null && orjKasaIdRaw != System.DBNull.Value
                    ? Convert.ToInt32(orjKasaIdRaw)
                    : (int?)null;
                // The original Tarih is converted the same way, with null or DBNull giving null.
                // Its time part is kept, but that has no effect, since KasaFisiTarihKilitliMi
                // compares only the Date parts.
                DateTime? orjTarih = orjTarihRaw != null && orjTarihRaw != System.DBNull.Value
                    ? Convert.ToDateTime(orjTarihRaw)
                    : (DateTime?)null;

                // Because both checks run for every Modified entry, any edit to a row whose stored
                // date is on or before its kasa's lock date fails, even when the edit touches
                // neither KasaId nor Tarih. Moving a row from an unlocked date into a locked one
                // fails on the new-values check instead. Example: kasa 4 is locked through day D
                // and a row dated two days before D has only other fields edited; both checks see
                // that date and the save throws.
                KasaFisiTarihKilitliMi(orjKasaId, orjTarih, kilitCache);
            }
        }

        /// <summary>
        /// Belirtilen kasa ve tarih için kilit durumunu kontrol eder (cache-aware).
        /// Kilitli dönemdeyse KasaGecmisiKilitliException atar.
        /// </summary>
        private void KasaFisiTarihKilitliMi(int? kasaId, DateTime? tarih,
            System.Collections.Generic.Dictionary<int, DateTime?> kilitCache)
        {
            // A missing KasaId, a KasaId of zero or below, or a missing date ends the check with
            // no query and no exception, so such KasaFisi rows can be added, changed or deleted
            // regardless of any lock. The guard also keeps unset keys such as 0 out of the cache
            // and out of the database lookup.
            if (!kasaId.HasValue || kasaId.Value <= 0 || !tarih.HasValue)
                return;

            // On a miss the out variable comes back as null and is assigned below before it is
            // used. The cache lives only for one KasaGecmisiKilitKontrolEt call, so each
            // SaveChanges reads lock dates afresh; within one save, the first value found for a
            // KasaId, from either source below, is used for every later entry with that KasaId.
            if (!kilitCache.TryGetValue(kasaId.Value, out var kilitTarihi))
            {
                // Kasa aynı SaveChanges içinde siliniyor/ekleniyor olabilir — ChangeTracker'a bak
                var kasaCached = ChangeTracker.Entries<KasaKarti>()
                    .Select(e => e.Entity)
                    .FirstOrDefault(k => k.ID == kasaId.Value);

                // Entries<KasaKarti> returns cards in every tracked state, Added, Unchanged,
                // Modified and Deleted alike, and runs change detection again when automatic
                // detection is on. A tracked card found here wins over the database even when it
                // is being deleted in this same save.
                if (kasaCached != null)
                {
                    // The card's in-memory KilitTarihi is used as is, so an edit not yet saved
                    // decides the lock for the rest of this save even when it differs from the
                    // stored row.
                    kilitTarihi = kasaCached.KilitTarihi;
                }
                else
                {
                    // The projection to KilitTarihi sends one query for a single column and
                    // attaches no KasaKarti to this context, so the lookup adds nothing to the
                    // change tracker while SaveChanges is running. When no card with that ID
                    // exists, FirstOrDefault yields the default of the projected type, and that
                    // value is cached and compared like any other.
                    kilitTarihi = KasaKartlari
                        .Where(k => k.ID == kasaId.Value)
                        .Select(k => k.KilitTarihi)
                        .FirstOrDefault();
                }

                // Results are stored even when there is no lock date, so each KasaId costs one
                // lookup per save, not one per entry. Example: ten modified rows spread over kasa
                // 2 and kasa 5 need at most two database queries, and none if both cards are
                // already tracked.
                kilitCache[kasaId.Value] = kilitTarihi;
            }

            // Only calendar dates are compared; the time of day is dropped on both sides and the
            // test is inclusive, so the lock date itself is locked. Example: with KilitTarihi on
            // day D at 17:30, a Tarih on day D at 09:00 or at 23:59 throws, a Tarih on the day
            // after D at 00:00 passes, and with no lock date nothing is rejected.
            if (kilitTarihi.HasValue && tarih.Value.Date <= kilitTarihi.Value.Date)
            {
                // No kasa, date or entry is passed to the exception, so a caller cannot tell from
                // it which entry, or whether new or original values, hit the lock. It leaves
                // SaveChanges before base.SaveChanges runs.
                throw new KasaGecmisiKilitliException();
            }
        }
    }
}
