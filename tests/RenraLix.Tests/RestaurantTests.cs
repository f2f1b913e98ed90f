using System;
using System.Linq;
using System.Net.Http;
using ErpEntityLibrary;
using Xunit;

namespace RenraLix.Tests
{
    /// <summary>Restaurant tables, the draft cart, the kitchen and bill printing queue.</summary>
    public class RestaurantTests : ApiTestBase
    {
        private RestaurantMasalar masa;
        private Malzeme kofte;
        private string token;

        private void SeedRestaurant()
        {
            SeedAdmin();
            masa = new RestaurantMasalar { Adi = "Masa 1", GrupKodu = "Salon", No = "1" };
            kofte = new Malzeme { SirketKodu = Sirket, Kodu = "Y1", Adi = "Köfte", Kdv = 10m, FiyatS1 = 200m };
            Seed(masa, kofte);
            token = Token();
        }

        [Fact]
        public void A_draft_goes_to_the_kitchen_onto_the_tables_bill_with_its_option()
        {
            SeedRestaurant();
            Assert.Equal("Masa 1", (string)Json(Get("api/RestTablesV1/Get", token)).Single()["Adi"]);
            Assert.Equal("Salon", (string)Json(Get("api/RestTablesV1/GetMasaGruplari", token)).Single()["GrupAdi"]);
            var taslak = Post("api/RestOrderV1/PostTemp", new { MasaId = masa.Id, MalzemeId = kofte.MalzemeId, Miktar = 2m, Secenek = "Acılı" }, token);
            Assert.True(taslak.IsSuccessStatusCode, taslak.Content.ReadAsStringAsync().Result);
            Assert.Equal("Acılı", (string)Json(Get("api/RestOrderV1/Get", token)).Single()["Secenek"]);

            var mutfak = Send(HttpMethod.Delete, "api/RestOrderV1/DeletePrintAll/" + masa.Id, null, token);
            Assert.True(mutfak.IsSuccessStatusCode, mutfak.Content.ReadAsStringAsync().Result);
            using (var erp = new Erp_EntitiyEntities())
            {
                Assert.Empty(erp.RestaurantAdisyonTemp);
                var satir = erp.RestaurantAdisyonDetay.Single();
                Assert.Equal(new object[] { "Acılı", true }, new object[] { satir.Secenek, satir.MutfakYazildi });
                Assert.Equal(2, erp.RestaurantYazdirmalari.Single().YazdirilacakBelgeTuru);
            }
            var hesap = Json(Get("api/RestOrderV1/Get/" + masa.Id, token)).Single();
            Assert.Equal("Köfte Acılı", (string)hesap["Adi"]);
            Assert.Equal(440m, (decimal)hesap["Genel"]);
            Assert.Equal("Masa 1", (string)Json(Get("api/RestTablesV1/GetStatus?Status=1", token)).Single()["Adi"]);
        }
    }
}
