/*
 * Reads documents from the integrator's SOAP services and builds UBL-TR invoice XML in memory.
 * GetInvoiceFile and KontroletYenileriAl open a service client and wrap each call in the scope
 * returned by Kimlik, so the company's integrator credentials go out as HTTP headers. They turn
 * the service's state or any exception into an IslemResult instead of throwing.
 * CreateUblEfaturaQuantum reads the invoice, its account and its rows from the entity context and
 * builds the Invoice element with LINQ to XML. It uses Taraf, Tutar and Sayi for parties, amounts
 * and numbers, so each amount carries its currency and an invariant two-decimal form.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml.Linq;
using ErpEntityLibrary;

namespace RenraLix.Helpers.SmartDonusum
{
    public partial class EfaturaSmart
    {
        /// <summary>
        /// Namespaces of the Invoice root and of the aggregate and basic component elements; every
        /// element built below is qualified by one of these three.
        /// </summary>
        private static readonly XNamespace Inv = "urn:oasis:names:specification:ubl:schema:xsd:Invoice-2";
        private static readonly XNamespace Cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
        private static readonly XNamespace Cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";

        /// <summary>
        /// One document of the integrator as PDF or XML (tur "PDF" or "XML"), by UUID: prefix 1 an
        /// incoming e-invoice, 2 an outgoing e-invoice, 3 an e-archive invoice.
        /// </summary>
        public IslemResult<byte[]> GetInvoiceFile(Sirketler sirket, int prefix, string uuid, string tur)
        {
            try
            {
                QueryDocumentWSService.DocumentQueryResponse cevap;
                // Prefix 3 goes to the e-archive service, and its answer is copied into the query
                // service's response type so one check below handles both. Any other prefix uses
                // the document query service: 1 reads the inbox, and every other value reads the
                // outbox.
                if (prefix == 3)
                {
                    var istemci = new EArchiveInvoiceWSService.EArchiveInvoiceWSClient();
                    // The call must run inside the Kimlik scope; once the using block ends, the
                    // credential headers no longer apply to this channel's messages.
                    using (Kimlik(istemci.InnerChannel, sirket))
                    {
                        var arsiv = istemci.QueryInvoice("DOCUMENT_UUID", uuid, tur);
                        // Only the document content of each e-archive document is carried over,
                        // and a null documents list stays null for the check below.
                        cevap = new QueryDocumentWSService.DocumentQueryResponse
                        {
                            queryState = arsiv.queryState,
                            stateExplanation = arsiv.stateExplanation,
                            documents = arsiv.documents?.Select(d => new QueryDocumentWSService.ResponseDocument { document_content = d.document_content }).ToArray()
                        };
                    }
                }
                else
                {
                    var istemci = new QueryDocumentWSService.QueryDocumentWSClient();
                    using (Kimlik(istemci.InnerChannel, sirket))
                        cevap = prefix == 1 ? istemci.QueryInboxDocument("DOCUMENT_UUID", uuid, tur) : istemci.QueryOutboxDocument("DOCUMENT_UUID", uuid, tur);
                }
                // A non-zero queryState or an answer with no documents is a failure, reported with
                // the service's explanation or a fixed not-found text when it has none. On success
                // only the first document's content is returned.
                if (cevap.queryState != 0 || cevap.documents == null || cevap.documents.Length == 0)
                    return IslemResult<byte[]>.Fail(cevap.stateExplanation ?? "Belge bulunamadı.");
                return IslemResult<byte[]>.Success(cevap.documents[0].document_content);
            }
            catch (Exception ex)
            {
                // Client and network exceptions become a failed result carrying the exception
                // message, so callers only need to check hata.
                return IslemResult<byte[]>.Fail(ex.Message);
            }
        }

        /// <summary>The incoming e-invoices of the company's inbox dated in the range.</summary>
        public IslemResult<QueryDocumentWSService.ResponseDocument[]> KontroletYenileriAl(Sirketler sirket, Kullanicilar kullanici, DateTime baslangic, DateTime bitis)
        {
            try
            {
                var istemci = new QueryDocumentWSService.QueryDocumentWSClient();
                using (Kimlik(istemci.InnerChannel, sirket))
                {
                    // Both dates are sent as yyyy-MM-dd strings; the remaining fixed string
                    // arguments are passed to the service as they stand.
                    var cevap = istemci.QueryInboxDocumentsWithDocumentDate(baslangic.ToString("yyyy-MM-dd"), bitis.ToString("yyyy-MM-dd"), "1", "ALL", "NONE", "ALL", "0");
                    if (cevap.queryState != 0)
                        return IslemResult<QueryDocumentWSService.ResponseDocument[]>.Fail(cevap.stateExplanation);
                    // A successful query with a null documents list returns an empty array, so
                    // callers can iterate without a null check.
                    return IslemResult<QueryDocumentWSService.ResponseDocument[]>.Success(cevap.documents ?? new QueryDocumentWSService.ResponseDocument[0]);
                }
            }
            catch (Exception ex)
            {
                return IslemResult<QueryDocumentWSService.ResponseDocument[]>.Fail(ex.Message);
            }
        }

        /// <summary>Puts the company's integrator user and password on the calls made in the scope.</summary>
        private static IDisposable Kimlik(IContextChannel kanal, Sirketler sirket)
        {
            // Creating the scope makes its context OperationContext.Current, so the property set
            // below attaches to this channel's outgoing messages until the returned scope is
            // disposed by the caller's using block.
            var kapsam = new OperationContextScope(kanal);
            var baslik = new HttpRequestMessageProperty();
            baslik.Headers.Add("Username", sirket.EntegratorKullaniciAdi);
            baslik.Headers.Add("Password", sirket.EntegratorSifre);
            // Stored under the HTTP request property's well-known name, so the HTTP transport adds
            // the two headers to the request.
            OperationContext.Current.OutgoingMessageProperties[HttpRequestMessageProperty.Name] = baslik;
            return kapsam;
        }

        /// <summary>
        /// The UBL-TR invoice XML of an invoice, built from its rows, with the view's XSLT as its
        /// first embedded document.
        /// </summary>
        public IslemResult<string> CreateUblEfaturaQuantum(Sirketler sirket, Erp_EntitiyEntities erpsistem, Erp_EntitiyEntities erp, string senaryo, string documentId, string documentUUID, int FaturaId, bool Mesajgoster)
        {
            try
            {
                // Fails early with a message when the invoice or its account is missing, before
                // any XML is built.
                var belge = erp.Belgeler.FirstOrDefault(b => b.BelgeId == FaturaId);
                if (belge == null)
                    return IslemResult<string>.Fail("Fatura bulunamadı.");
                // Uses the official account when the bill is marked as issued to a different
                // account and that id is positive, otherwise the bill's own account; for example
                // ResmiFaturaFarkli true with ResmiFaturaCariId 0 still uses CariId.
                var cari = erp.Cariler.FirstOrDefault(c => c.CariId == (belge.ResmiFaturaFarkli == true && belge.ResmiFaturaCariId > 0 ? belge.ResmiFaturaCariId : belge.CariId));
                if (cari == null)
                    return IslemResult<string>.Fail("Faturanın cari hesabı bulunamadı.");
                // Rows must match on id, company code and type together, so rows of another
                // company or document type that share the id are left out.
                var satirlar = erp.BelgeDetaylari.Where(d => d.BelgeId == belge.BelgeId && d.SirketKodu == belge.SirketKodu && d.Turu == belge.Turu).ToList();
                var malzemeIds = satirlar.Select(d => d.MalzemeId).ToList();
                // Material names for all rows are loaded in one query and looked up by id when
                // each line's item name is written.
                var malzemeler = erp.Malzemeler.Where(m => malzemeIds.Contains(m.MalzemeId)).ToDictionary(m => m.MalzemeId, m => m.Adi);
                // The currency is the central bank code of the bill's currency; when no row
                // matches or the code is null, TRY is used.
                string para = erp.Dovizturleri.Where(d => d.DovizTuru == belge.DovizTuru).Select(d => d.MerkezBankasıKodu).FirstOrDefault() ?? "TRY";

                string xslt;
                // The XSLT is an embedded resource of this assembly; if it is missing the stream
                // is null, StreamReader throws, and the catch returns a failed result.
                using (var kaynak = typeof(EfaturaSmart).Assembly.GetManifestResourceStream("fatura.xslt"))
                using (var okuyucu = new StreamReader(kaynak))
                    xslt = okuyucu.ReadToEnd();

                // Children are added in UBL Invoice order: header values, the embedded XSLT
                // reference, both parties, the tax total, the monetary totals, then the lines. The
                // type is SATIS when EfaturaTipiText is empty or "0". Line IDs count from 1, and a
                // line's item name is the material name if found, else its description. Line and
                // tax-exclusive totals both use Net; tax-inclusive and payable totals both use
                // GenelToplam.
                var fatura = new XElement(Inv + "Invoice",
                    new XAttribute(XNamespace.Xmlns + "cac", Cac),
                    new XAttribute(XNamespace.Xmlns + "cbc", Cbc),
                    new XElement(Cbc + "UBLVersionID", "2.1"),
                    new XElement(Cbc + "CustomizationID", "TR1.2"),
                    new XElement(Cbc + "ProfileID", senaryo),
                    new XElement(Cbc + "ID", documentId),
                    new XElement(Cbc + "CopyIndicator", "false"),
                    new XElement(Cbc + "UUID", documentUUID),
                    new XElement(Cbc + "IssueDate", string.Format("{0:yyyy-MM-dd}", belge.Tarih)),
                    new XElement(Cbc + "InvoiceTypeCode", string.IsNullOrEmpty(belge.EfaturaTipiText) || belge.EfaturaTipiText == "0" ? "SATIS" : belge.EfaturaTipiText),
                    new XElement(Cbc + "Note", belge.Aciklama ?? ""),
                    new XElement(Cbc + "DocumentCurrencyCode", para),
                    new XElement(Cbc + "LineCountNumeric", satirlar.Count),
                    new XElement(Cac + "AdditionalDocumentReference",
                        new XElement(Cbc + "ID", documentUUID),
                        new XElement(Cbc + "IssueDate", string.Format("{0:yyyy-MM-dd}", belge.Tarih)),
                        new XElement(Cac + "Attachment",
                            new XElement(Cbc + "EmbeddedDocumentBinaryObject",
                                new XAttribute("characterSetCode", "UTF-8"), new XAttribute("encodingCode", "Base64"),
                                new XAttribute("filename", documentId + ".xslt"), new XAttribute("mimeCode", "application/xml"),
                                Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(xslt))))),
                    Taraf("AccountingSupplierParty", sirket.VNo ?? sirket.TckNo, sirket.TicariUnvani ?? sirket.Adi),
                    Taraf("AccountingCustomerParty", cari.SirketTuru == 0 ? cari.TckNo : cari.VergiNo, cari.Adi),
                    new XElement(Cac + "TaxTotal", Tutar("TaxAmount", belge.Kdv, para)),
                    new XElement(Cac + "LegalMonetaryTotal",
                        Tutar("LineExtensionAmount", belge.Net, para),
                        Tutar("TaxExclusiveAmount", belge.Net, para),
                        Tutar("TaxInclusiveAmount", belge.GenelToplam, para),
                        Tutar("PayableAmount", belge.GenelToplam, para)),
                    satirlar.Select((d, i) => new XElement(Cac + "InvoiceLine",
                        new XElement(Cbc + "ID", i + 1),
                        new XElement(Cbc + "InvoicedQuantity", new XAttribute("unitCode", d.Brm ?? "C62"), Sayi(d.Miktar)),
                        Tutar("LineExtensionAmount", d.Net, para),
                        new XElement(Cac + "TaxTotal", Tutar("TaxAmount", d.Kdv, para),
                            new XElement(Cac + "TaxSubtotal", Tutar("TaxAmount", d.Kdv, para), new XElement(Cbc + "Percent", Sayi(d.KdvOran)))),
                        new XElement(Cac + "Item", new XElement(Cbc + "Name", d.MalzemeId.HasValue && malzemeler.ContainsKey((int)d.MalzemeId.Value) ? malzemeler[(int)d.MalzemeId.Value] : d.Aciklama)),
                        new XElement(Cac + "Price", Tutar("PriceAmount", d.BrmFiyati, para)))));
                // The XDocument serves only to produce the declaration text, because an element's
                // own string has none; the result is that declaration, a newline and the element's
                // indented XML.
                return IslemResult<string>.Success(new XDocument(new XDeclaration("1.0", "UTF-8", null), fatura).Declaration + Environment.NewLine + fatura);
            }
            catch (Exception ex)
            {
                // Any failure while reading data or building XML returns a failed result prefixed
                // with the UBL creation message.
                return IslemResult<string>.Fail("UBL oluşturulamadı: " + ex.Message);
            }
        }

        /// <summary>
        /// An identity number of exactly 11 characters gets schemeID TCKN; any other length,
        /// including null read as empty, gets VKN. For example an 11-character number is TCKN and a
        /// 10-character one VKN.
        /// </summary>
        private static XElement Taraf(string ad, string kimlikNo, string unvan)
        {
            return new XElement(Cac + ad, new XElement(Cac + "Party",
                new XElement(Cac + "PartyIdentification", new XElement(Cbc + "ID", new XAttribute("schemeID", (kimlikNo ?? "").Length == 11 ? "TCKN" : "VKN"), kimlikNo)),
                new XElement(Cac + "PartyName", new XElement(Cbc + "Name", unvan))));
        }

        /// <summary>
        /// Amount element with the currency in its currencyID attribute; a null value is written as
        /// 0.00 through Sayi.
        /// </summary>
        private static XElement Tutar(string ad, decimal? deger, string para)
        {
            return new XElement(Cbc + ad, new XAttribute("currencyID", para), Sayi(deger));
        }

        /// <summary>
        /// Two decimals in the invariant culture, so the separator is a period whatever the server
        /// culture; 1234.5 gives "1234.50" and null gives "0.00".
        /// </summary>
        private static string Sayi(decimal? deger)
        {
            return (deger ?? 0m).ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}
