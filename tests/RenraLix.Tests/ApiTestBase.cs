using System;
using System.Configuration;
using System.Reflection;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using ErpEntityLibrary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenraLix.Tests
{
    /// <summary>
    /// Each test gets a fresh SQLite database made from the schema, and an HttpClient on the
    /// program's own Web API pipeline (WebApiConfig.Register), in process.
    /// </summary>
    public abstract class ApiTestBase : IDisposable
    {
        protected const string Sirket = "001";
        protected readonly HttpClient Client;
        private readonly HttpServer server;

        static ApiTestBase()
        {
            // Mono's System.Web takes over the configuration when EF first looks for an ASP.NET
            // host, which leaves an unhosted process without its app.config. Let it do that now,
            // then hand the application's configuration back, as a host's Web.config would be.
            var field = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            object applicationConfiguration = field.GetValue(null);
            bool hosted = System.Web.Hosting.HostingEnvironment.IsHosted;
            field.SetValue(null, applicationConfiguration);
            // The server runs under Turkish culture (Web.config's globalization), as the code expects.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("tr-TR");
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
        }

        protected ApiTestBase()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            AppDomain.CurrentDomain.SetData("DataDirectory", dir);
            string file = Path.Combine(dir, "erp-test.db");
            File.Delete(file);
            using (var connection = new SQLiteConnection("data source=" + file))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = File.ReadAllText(Path.Combine(dir, "Erp.sqlite.sql"));
                    command.ExecuteNonQuery();
                }
            }

            var config = new HttpConfiguration();
            WebApiConfig.Register(config);
            config.IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.Always;
            server = new HttpServer(config);
            Client = new HttpClient(server) { BaseAddress = new Uri("http://localhost/") };
        }

        public void Dispose()
        {
            Client.Dispose();
            server.Dispose();
        }

        protected static void Seed(params object[] rows)
        {
            using (var erp = new Erp_EntitiyEntities())
            {
                foreach (var row in rows)
                    erp.Set(row.GetType()).Add(row);
                erp.SaveChanges();
            }
        }

        /// <summary>A company, an admin user with password "1234" and a section right in it.</summary>
        protected Kullanicilar SeedAdmin(string kullaniciAdi = "admin", bool admin = true)
        {
            var user = new Kullanicilar
            {
                KullaniciAdi = kullaniciAdi,
                ParolaKey = new Kutuphanem._CryptoEngine(kullaniciAdi).Encrypt("1234", true),
                AdiSoyadi = "Test Kullanıcı",
                AktifSirket = Sirket,
                AdminYetki = admin
            };
            Seed(new Sirketler { SirketKodu = Sirket, Adi = "Test A.Ş." }, user);
            Seed(new KullaniciBolumYetki { KullaniciId = user.ID, SirketNo = Sirket, BolumNo = "1", YetkiVar = true });
            return user;
        }

        protected HttpResponseMessage Send(HttpMethod method, string url, object body = null, string token = null)
        {
            var request = new HttpRequestMessage(method, url);
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            if (token != null)
                request.Headers.Add("Auth", token);
            return Client.SendAsync(request).Result;
        }

        protected HttpResponseMessage Post(string url, object body, string token = null) => Send(HttpMethod.Post, url, body, token);

        protected HttpResponseMessage Get(string url, string token = null) => Send(HttpMethod.Get, url, null, token);

        protected static JToken Json(HttpResponseMessage response) => JToken.Parse(response.Content.ReadAsStringAsync().Result);

        /// <summary>
        /// Starts a stand-in of stubs/ on its port unless something already listens there; the
        /// returned handle stops it again (the server's start command starts them beside it).
        /// </summary>
        protected static IDisposable StartStub(string script, int port)
        {
            if (Listening(port))
                return new System.IO.MemoryStream();
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "stubs", script);
            var stub = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("python3", "\"" + path + "\" " + port) { UseShellExecute = false });
            for (int i = 0; i < 100 && !Listening(port); i++)
                System.Threading.Thread.Sleep(100);
            return new StubProcess(stub);
        }

        private sealed class StubProcess : IDisposable
        {
            private readonly System.Diagnostics.Process process;
            internal StubProcess(System.Diagnostics.Process process) { this.process = process; }
            public void Dispose() { process.Kill(); process.WaitForExit(); }
        }

        private static bool Listening(int port)
        {
            try
            {
                using (var client = new System.Net.Sockets.TcpClient())
                {
                    client.Connect("127.0.0.1", port);
                    return true;
                }
            }
            catch (System.Net.Sockets.SocketException)
            {
                return false;
            }
        }

        /// <summary>The text of a PDF given as Base64 (the report endpoints' answer).</summary>
        protected static string PdfText(string base64)
        {
            using (var pdf = UglyToad.PdfPig.PdfDocument.Open(Convert.FromBase64String(base64)))
                return System.Text.RegularExpressions.Regex.Replace(string.Join(" ", pdf.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text)), @"\s+", " ");
        }

        /// <summary>Asserts a success answer (naming the call and its text otherwise) and gives its JSON, if it has any.</summary>
        protected static JToken Tamam(HttpResponseMessage cevap)
        {
            string metin = cevap.Content?.ReadAsStringAsync().Result ?? "";
            Assert.True(cevap.IsSuccessStatusCode, cevap.RequestMessage?.RequestUri + " " + metin);
            return metin == "" ? null : JToken.Parse(metin);
        }

        protected string Token(string kullaniciAdi = "admin")
        {
            var response = Post("api/RestLogin/Login", new { Email = kullaniciAdi, Parola = "1234", SirketNo = Sirket });
            Assert.True(response.IsSuccessStatusCode, response.Content.ReadAsStringAsync().Result);
            return (string)Json(response);
        }
    }
}
