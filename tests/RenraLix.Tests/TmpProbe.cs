using System; using System.Linq; using ErpEntityLibrary;
using Xunit;
using Xunit.Abstractions;
namespace RenraLix.Tests {
public class TmpProbe : ApiTestBase {
  private readonly ITestOutputHelper o; public TmpProbe(ITestOutputHelper o){this.o=o;}
  class L : System.Data.Entity.Infrastructure.Interception.DbCommandInterceptor { public override void ReaderExecuting(System.Data.Common.DbCommand c, System.Data.Entity.Infrastructure.Interception.DbCommandInterceptionContext<System.Data.Common.DbDataReader> x) { System.IO.File.AppendAllText("/tmp/sql.log", c.CommandText + "\n-----\n"); } }
  [Fact] public void Probe() { System.IO.File.Delete("/tmp/sql.log"); System.Data.Entity.Infrastructure.Interception.DbInterception.Add(new L());
            SeedAdmin();
            var vida = new Malzeme { SirketKodu = Sirket, Kodu = "M001", Adi = "Vida", Turu = 0, Aktif = true, Brm1 = "ADET", Kdv = 20m, Kategorikodu = "K1", AltKategorikodu = "A1", GrupKodu = "G1", RestaurantUrunu = true, FiyatS1 = 15m };
            Seed(vida,
                 new Malzeme { SirketKodu = Sirket, Kodu = "H001", Adi = "Montaj", Turu = 4, Aktif = true, Brm1 = "SAAT" },
                 new Malzeme { SirketKodu = Sirket, Kodu = "M002", Adi = "Pasif", Turu = 0, Aktif = false, Kategorikodu = "K1" },
                 new MalzemeKategorileri { SirketKodu = Sirket, Kategorikodu = "K1", Adi = "Bağlantı" },
                 new MalzemeAltKategoriler { SirketKodu = Sirket, AltKategorikodu = "A1", Adi = "Vidalar" },
                 new MalzemeGruplari { SirketKodu = Sirket, GrupKodu = "G1", Adi = "Hırdavat" },
                 new MalzemeAmbarlari { SirketKodu = Sirket, AmbarKodu = "01", Adi = "Merkez", RehberSira = 1 },
                 new MalzemeAmbarlari { SirketKodu = Sirket, AmbarKodu = "02", Adi = "Şube", RehberSira = 2 });
            Seed(new BelgeDetaylari { SirketKodu = Sirket, MalzemeId = vida.MalzemeId, AmbarKodu = "01", AnaMiktari = 10m, Miktar = 10m, GirisCikisKodu = 1, Turu = 1, Tarih = new DateTime(2026, 1, 5) },
                 new BelgeDetaylari { SirketKodu = Sirket, MalzemeId = vida.MalzemeId, AmbarKodu = "01", AnaMiktari = 3m, Miktar = 3m, GirisCikisKodu = -1, Turu = 8, Tarih = new DateTime(2026, 1, 6) },
                 new MalzemeBarkodlari { SirketKodu = Sirket, MalzemeId = vida.MalzemeId, Barkod = "8690001", BirimSira = 1 },
                 new Fiyatlar { SirketKodu = Sirket, MalzemeId = vida.MalzemeId, Turu = 0, Fiyat = 10m, DovizTuru = 1, Aktif = true, CariKodu = "*", CariGrupKodu = "*", CariAltGrupKodu = "*",
                                BaslangicTarihi = DateTime.Now.AddYears(-1), BitisTarihi = DateTime.Now.AddYears(1) });
    var t = Token();
    foreach (var u in System.IO.File.ReadAllLines("/tmp/urls.txt"))
      o.WriteLine("URL " + u + " => " + Get(u.Replace("{id}", vida.MalzemeId.ToString()), t).Content.ReadAsStringAsync().Result.Substring(0, 1500 > 0 ? System.Math.Min(30000, Get(u.Replace("{id}", vida.MalzemeId.ToString()), t).Content.ReadAsStringAsync().Result.Length) : 0));
    Assert.True(false);
  }
}}
