/*
 * Upload, list and fetch photo records for documents of type 16 within the caller's company, plus
 * static helpers that turn a UBL document into a PDF. Every action first calls
 * AuthenticationHelper.AuthenticateAndSetupDatabase, returns its error result on failure, and
 * disposes both database contexts through using blocks. An upload validates the document,
 * warehouse rights, size and image format, then stores the bytes under a generated file name. The
 * listing returns those names, and the single-photo action needs one of them. For the PDF,
 * PdfSharpConvertFatura extracts an embedded stylesheet, ConvertToHtml applies it to the whole
 * UBL, and NReco renders the HTML.
 */
using ErpEntityLibrary;
using NReco.PdfGenerator;
using RenraLix.Helpers;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;

namespace RenraLix.Controllers
{
    public partial class IrsaliyeController : ApiController
    {
        [HttpGet]
        public IHttpActionResult GetAlimIadeAyarlari()
        {
            // Authentication runs before any database access; on failure nothing else in the
            // action executes.
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // The flag is a constant, so clients always get false whatever the database holds;
                // the contexts are opened only to be disposed.
                return Ok(new
                {
                    FotografZorunlu = false
                });
            }
        }

        [HttpPost]
        public async Task<IHttpActionResult> PostIrsaliyeFotografi(int belgeId)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // A document outside the caller's company or of another type gives the same
                // response as a missing id.
                var belge = authResult.Erp.MalzemeFisleri.FirstOrDefault(x =>
                    x.Id == belgeId &&
                    x.SirketKodu == authResult.Company.SirketKodu &&
                    x.Turu == 16);
                if (belge == null)
                    return BadRequest("Alım iade irsaliyesi bulunamadı.");

                // A null AdminYetki counts as not admin through GetValueOrDefault.
                if (!authResult.User.AdminYetki.GetValueOrDefault())
                {
                    var aktifAmbar = (authResult.User.AktifAmbarKodu ?? "").Trim();
                    // A blank active warehouse code denies access without a query; otherwise the
                    // document's AmbarId must resolve to that code in the same company.
                    var yetkili = !string.IsNullOrWhiteSpace(aktifAmbar) &&
                                  authResult.Erp.MalzemeAmbarlari.Any(x =>
                                      x.ID == belge.AmbarId &&
                                      x.SirketKodu == authResult.Company.SirketKodu &&
                                      x.AmbarKodu == aktifAmbar);
                    if (!yetkili)
                        return BadRequest("Yalnız aktif mağaza deponuz adına açılan iadeye fotoğraf ekleyebilirsiniz.");
                }

                if (!Request.Content.IsMimeMultipartContent())
                    return BadRequest("Fotoğraf multipart/form-data olarak gönderilmelidir.");

                var dosyaNien = Request.Content.Headers.ContentLength;
                // The header measures the whole multipart body, boundaries and other fields
                // included, so a 8,388,600-byte image plus its part headers can already exceed
                // 8,388,608 and be rejected here.
                if (dosyaNien.HasValue && dosyaNien.Value > 8L * 1024 * 1024)
                    return BadRequest("Fotoğraf en fazla 8 MB olabilir.");

                var provider = new MultipartMemoryStreamProvider();
                // MultipartMemoryStreamProvider buffers every part in memory, and a missing
                // Content-Length skips the check above, so the byte-length check further down is
                // the one that always runs.
                await Request.Content.ReadAsMultipartAsync(provider);
                // Only the first part that carries a non-blank file name is used; plain form
                // fields and any later files are ignored.
                var part = provider.Contents.FirstOrDefault(x =>
                    x.Headers.ContentDisposition != null &&
                    !string.IsNullOrWhiteSpace(x.Headers.ContentDisposition.FileName));
                if (part == null)
                    return BadRequest("Fotoğraf dosyası bulunamadı.");

                var icerik = await part.ReadAsByteArrayAsync();
                if (icerik.Length == 0 || icerik.Length > 8 * 1024 * 1024)
                    return BadRequest("Fotoğraf boş veya 8 MB sınırından büyük.");

                // Client file names usually arrive quoted, so the quotes are stripped before
                // taking the extension; "photo.JPG" yields ".jpg", and a name with no extension
                // yields "", which the allow-list rejects.
                var dosyaAdi = (part.Headers.ContentDisposition.FileName ?? "").Trim('"');
                var uzanti = Path.GetExtension(dosyaAdi).ToLowerInvariant();
                var izinliler = new[] { ".jpg", ".jpeg", ".png", ".webp" };
                bool jpegMi = icerik.Length >= 3 && icerik[0] == 0xFF && icerik[1] == 0xD8 && icerik[2] == 0xFF;
                bool pngMi = icerik.Length >= 8 && icerik[0] == 0x89 && icerik[1] == 0x50 && icerik[2] == 0x4E && icerik[3] == 0x47;
                bool webpMi = icerik.Length >= 12 &&
                              Encoding.ASCII.GetString(icerik, 0, 4) == "RIFF" &&
                              Encoding.ASCII.GetString(icerik, 8, 4) == "WEBP";
                // The extension and the leading-byte signature must agree, so a PNG renamed to
                // .jpg fails even though both parts pass separately.
                bool iceriktipiUyumlu =
                    ((uzanti == ".jpg" || uzanti == ".jpeg") && jpegMi) ||
                    (uzanti == ".png" && pngMi) ||
                    (uzanti == ".webp" && webpMi);
                if (!izinliler.Contains(uzanti) || !iceriktipiUyumlu)
                    return BadRequest("Yalnız JPG, PNG veya WEBP fotoğraf yüklenebilir.");

                // The stored name is a 17-digit UTC timestamp, an underscore, 32 hex GUID digits
                // and the checked extension, so it never contains client text and
                // GetIrsaliyeFotografi can safely match on it.
                var serverDosyaAdi = DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + "_" + Guid.NewGuid().ToString("N") + uzanti;
                var fotograf = new MalzemeFisiDokuman
                {
                    FisId = belgeId,
                    Belge = icerik,
                    DosyaAdi = serverDosyaAdi,
                    DosyaTuru = uzanti == ".png" ? "image/png" :
                                uzanti == ".webp" ? "image/webp" : "image/jpeg",
                    Uzanti = uzanti,
                    YuklemeKonumu = "Mobil",
                    BelgeTuru = 16,
                    BelgeTuruYazi = "Alım İade İrsaliyesi",
                    Aciklama = "Mobil sevk fotoğrafı",
                    KullaniciId = authResult.User.ID,
                    SessionCode = Guid.NewGuid().ToString("N")
                };

                authResult.Erp.MalzemeFisiDokuman.Add(fotograf);
                authResult.Erp.SaveChanges();

                // The response reads Id after SaveChanges, and YuklemeTarihi is a fresh clock
                // reading rather than a stored value.
                return Ok(new
                {
                    DokumanId = fotograf.Id,
                    BelgeId = belgeId,
                    DosyaAdi = serverDosyaAdi,
                    Boyut = icerik.Length,
                    YuklemeTarihi = DateTime.UtcNow
                });
            }
        }

        [HttpGet]
        public IHttpActionResult GetIrsaliyeFotograflari(int belgeId)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                // Only company and document type are checked here; the warehouse rule used by
                // uploads does not apply to reading.
                var belgeVar = authResult.Erp.MalzemeFisleri.Any(x =>
                    x.Id == belgeId &&
                    x.SirketKodu == authResult.Company.SirketKodu &&
                    x.Turu == 16);
                if (!belgeVar)
                    return BadRequest("Alım iade irsaliyesi bulunamadı.");

                var liste = authResult.Erp.MalzemeFisiDokuman
                    .Where(x => x.FisId == belgeId)
                    .AsEnumerable()
                    .Select(x => new
                    {
                        DokumanId = x.Id,
                        BelgeId = belgeId,
                        DosyaAdi = x.DosyaAdi,
                        DosyaTuru = x.DosyaTuru,
                        Uzanti = x.Uzanti,
                        Aciklama = x.Aciklama,
                        Boyut = x.Belge == null ? 0 : x.Belge.Length
                    })
                    .OrderByDescending(x => x.DokumanId)
                    .ToList();

                return Ok(liste);
            }
        }

        [HttpGet]
        public IHttpActionResult GetIrsaliyeFotografi(int belgeId, string dosyaAdi)
        {
            var authResult = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!authResult.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(authResult);

            using (authResult.ErpSistem)
            using (authResult.Erp)
            {
                var belgeVar = authResult.Erp.MalzemeFisleri.Any(x =>
                    x.Id == belgeId &&
                    x.SirketKodu == authResult.Company.SirketKodu &&
                    x.Turu == 16);
                // Path.GetFileName strips directory parts, so "a/b.jpg" becomes "b.jpg", no longer
                // equals the input and is rejected before any lookup.
                if (!belgeVar || string.IsNullOrWhiteSpace(dosyaAdi) || Path.GetFileName(dosyaAdi) != dosyaAdi)
                    return BadRequest("Fotoğraf bulunamadı.");

                var fotograf = authResult.Erp.MalzemeFisiDokuman
                    .FirstOrDefault(x => x.FisId == belgeId && x.DosyaAdi == dosyaAdi);
                // Every miss gives the same message, so the reply does not reveal whether the
                // document, the name or the bytes were absent.
                if (fotograf == null || fotograf.Belge == null || fotograf.Belge.Length == 0)
                    return BadRequest("Fotoğraf bulunamadı.");

                var mediaType = string.IsNullOrWhiteSpace(fotograf.DosyaTuru) ? "image/jpeg" : fotograf.DosyaTuru;
                var response = new HttpResponseMessage(HttpStatusCode.OK)
                {
                    Content = new ByteArrayContent(fotograf.Belge)
                };
                response.Content.Headers.ContentType = new MediaTypeHeaderValue(mediaType);
                // Inline disposition lets a browser display the image instead of saving it; a
                // blank stored type falls back to image/jpeg.
                response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("inline")
                {
                    FileName = dosyaAdi
                };

                return ResponseMessage(response);
            }
        }

        public static byte[] PdfSharpConvertFatura(string ubl, string GelenUUid, bool yaz, int nushasayisi, string FaturaNo)
        {
            int startIndex = ubl.IndexOf("<cbc:EmbeddedDocumentBinaryObject"); ;
            int endIndex = ubl.IndexOf("</cbc:EmbeddedDocumentBinaryObject>");
            // The length endIndex - startIndex takes the opening tag with its attributes plus the
            // content, stopping just before the closing tag; if either tag is missing, IndexOf
            // gives -1 and Substring throws.
            string base64 = ubl.Substring(ubl.IndexOf("<cbc:EmbeddedDocumentBinaryObject"), endIndex - startIndex);
            int ind = base64.IndexOf(">");
            // Everything after the first '>' is kept, so for <cbc:EmbeddedDocumentBinaryObject
            // mimeCode="x">DATA</...> only DATA remains.
            base64 = base64.Substring(base64.IndexOf(">") + 1, base64.Length - ind - 1);

            byte[] bytes = Convert.FromBase64String(base64);
            string decodedXml = Encoding.UTF8.GetString(bytes);

            // The decoded embedded object serves as the stylesheet and the full UBL text as the
            // input document.
            string HtmlSource2 = ConvertToHtml(decodedXml, ubl);

            string tempDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TempFiles");
            Directory.CreateDirectory(tempDir);
            // Both variables are changed for the whole process, so every later temp-file user in
            // the app also writes under TempFiles; CreateDirectory does nothing when the folder
            // exists.
            Environment.SetEnvironmentVariable("TEMP", tempDir);
            Environment.SetEnvironmentVariable("TMP", tempDir);

            var pdf = new HtmlToPdfConverter
            {
                TempFilesPath = tempDir
            };

            return pdf.GeneratePdf(HtmlSource2);
        }

        public static string ConvertToHtml(string transformXSL, string inputXML)
        {
            // XSLT dönüştürücüsünü oluşturun
            System.Xml.Xsl.XslCompiledTransform transformer = new System.Xml.Xsl.XslCompiledTransform();

            // XSLT ayarlarını oluşturun
            System.Xml.Xsl.XsltSettings settings = new System.Xml.Xsl.XsltSettings();
            settings.EnableScript = false; // XSLT script desteği kapalı

            // XSLT dosyasını yükleyin
            using (var stringReader = new StringReader(transformXSL))
            using (var xmlXSLTReader = System.Xml.XmlReader.Create(stringReader))
            {
                // Passing a null resolver leaves external references in the stylesheet unresolved,
                // and the settings keep embedded script blocks from compiling.
                transformer.Load(xmlXSLTReader, settings, null); // Burada settings parametresi kullanıldı
            }

            // Giriş XML'ini yükleyin
            using (StringReader stringReader = new StringReader(inputXML))
            using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(stringReader))
            {
                using (StringWriter stringWriter = new StringWriter())
                {
                    // Dönüştürme işlemini gerçekleştirin
                    transformer.Transform(xmlReader, null, stringWriter);
                    // The result is whatever the stylesheet emits, which PdfSharpConvertFatura
                    // treats as HTML.
                    string transformedXml = stringWriter.ToString();
                    return transformedXml;
                }
            }
        }
    }
}
