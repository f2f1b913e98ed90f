using System.Net;
using ErpEntityLibrary;
using Xunit;

namespace RenraLix.Tests
{
    public class RestLoginTests : ApiTestBase
    {
        [Fact]
        public void Login_gives_a_token_that_the_token_check_accepts()
        {
            SeedAdmin();
            string token = Token();
            Assert.Equal(HttpStatusCode.OK, Get("api/RestLogin/Get", token).StatusCode);
        }

        [Fact]
        public void Wrong_password_is_refused()
        {
            SeedAdmin();
            var response = Post("api/RestLogin/LoginV3", new { Email = "admin", Parola = "yanlis", SirketNo = Sirket });
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Contains("Hatalı Kullanıcı Bilgileri", response.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void LoginV2_gives_the_token_and_the_admin_rights()
        {
            SeedAdmin();
            var body = Json(Post("api/RestLogin/LoginV2", new { Email = "admin", Parola = "1234" }));
            Assert.False(string.IsNullOrEmpty((string)body["Token"]));
            Assert.True((bool)body["MobilCariYetki"]);
        }

        [Fact]
        public void LoginV3_gives_the_company_data_and_rights_for_the_chosen_company()
        {
            SeedAdmin();
            var body = Json(Post("api/RestLogin/LoginV3", new { Email = "admin", Parola = "1234", SirketNo = Sirket }));
            Assert.Equal(Sirket, (string)body["AktifSirketKodu"]);
            Assert.False((bool)body["CokluSirketYetkisi"]);
            Assert.Equal(HttpStatusCode.OK, Get("api/RestLogin/Get", (string)body["Token"]).StatusCode);
        }

        [Fact]
        public void LoginV3_refuses_a_company_without_a_section_right()
        {
            SeedAdmin();
            var response = Post("api/RestLogin/LoginV3", new { Email = "admin", Parola = "1234", SirketNo = "002" });
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        }

        [Fact]
        public void Token_check_refuses_a_missing_or_foreign_token()
        {
            SeedAdmin();
            Assert.Equal(HttpStatusCode.BadRequest, Get("api/RestLogin/Get").StatusCode);
            string foreign = "eyJhbGciOiJIUzI1NiIsInR5cCI6IkpXVCJ9.eyJLdWxsYW5pY2lJZCI6IjEiLCJTSVJLRVRLT0RVIjoiMDAxIn0.c2lnbmF0dXJlLW9mLWFub3RoZXIta2V5";
            Assert.Equal(HttpStatusCode.BadRequest, Get("api/RestLogin/Get", foreign).StatusCode);
        }

        [Fact]
        public void Switching_company_gives_a_token_for_the_new_company()
        {
            var user = SeedAdmin();
            Seed(new Sirketler { SirketKodu = "002", Adi = "İkinci" },
                 new KullaniciBolumYetki { KullaniciId = user.ID, SirketNo = "002", BolumNo = "1", YetkiVar = true });
            string token = Token();
            var response = Get("api/RestLogin/GetKullaniciSirketDegistir?sirketkodu=002", token);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            string newToken = (string)Json(response);
            var claims = new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler().ReadJwtToken(newToken).Claims;
            Assert.Contains(claims, c => c.Type == "SIRKETKODU" && c.Value == "002");
            Assert.Equal(HttpStatusCode.OK, Get("api/RestLogin/Get", newToken).StatusCode);
        }

        [Fact]
        public void Restaurant_login_gives_the_waiter_flags()
        {
            var user = SeedAdmin();
            using (var erp = new Erp_EntitiyEntities())
            {
                erp.Kullanicilar.Find(user.ID).RestaurantGarson = true;
                erp.SaveChanges();
            }
            var body = Json(Post("api/RestLogin/LoginRestaurant", new { Email = "admin", Parola = "1234" }));
            Assert.True((bool)body["RestaurantGarson"]);
        }
    }
}
