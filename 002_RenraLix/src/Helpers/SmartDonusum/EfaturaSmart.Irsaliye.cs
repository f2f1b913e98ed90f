/*
 * Builds UBL-TR despatch advice XML for a despatch note, sends it through the integrator's
 * despatch service, and fetches despatch documents through the invoice query path.
 * CreateUblEirsaliyeQuantum reads the note, its account and its rows, fills the serialisable Ubl
 * classes declared below, and passes them to CreateXmlEirsaliye. hizliEIrsaliyeGonderQuantum
 * builds that XML, has the service check it, and sends it within the Kimlik credential scope. Only
 * after both calls succeed does it mark the note and its e-despatch record as sent and save. The
 * Ubl classes map onto DespatchAdvice elements through XmlSerializer attributes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using ErpEntityLibrary;

namespace RenraLix.Helpers.SmartDonusum
{
    public partial class EfaturaSmart
    {
        /// <summary>A despatch note of the integrator as PDF or XML: prefix 1 incoming, 2 outgoing.</summary>
        public IslemResult<byte[]> GetEirsaliye(Sirketler sirket, int prefix, string uuid, string tur)
        {
            // Same routing as invoices: prefix 1 reads the inbox and 2 the outbox of the document
            // query service, while prefix 3 would go to the e-archive service.
            return GetInvoiceFile(sirket, prefix, uuid, tur);
        }

        /// <summary>
        /// The UBL-TR despatch advice XML of a despatch note, built from its rows and serialised by
        /// CreateXmlEirsaliye, with the view's XSLT as its first embedded document.
        /// </summary>
        public IslemResult<string> CreateUblEirsaliyeQuantum(Sirketler sirket, Erp_EntitiyEntities erp, string senaryo, string irsaliyeNo, string uuid, int irsaliyeId, bool mesajGoster)
        {
            try
            {
                // A missing note or account ends the method with a failed result before anything
                // is built.
                var irsaliye = erp.MalzemeFisleri.FirstOrDefault(f => f.Id == irsaliyeId);
                if (irsaliye == null)
                    return IslemResult<string>.Fail("İrsaliye bulunamadı.");
                var cari = erp.Cariler.FirstOrDefault(c => c.CariId == irsaliye.CariId);
                if (cari == null)
                    return IslemResult<string>.Fail("İrsaliyenin cari hesabı bulunamadı.");
                // Rows come from the same detail table as invoice rows, matched on the note's id,
                // company code and type together.
                var satirlar = erp.BelgeDetaylari.Where(d => d.BelgeId == irsaliye.Id && d.SirketKodu == irsaliye.SirketKodu && d.Turu == irsaliye.Turu).ToList();
                var malzemeIds = satirlar.Select(d => d.MalzemeId).ToList();
                var malzemeler = erp.Malzemeler.Where(m => malzemeIds.Contains(m.MalzemeId)).ToDictionary(m => m.MalzemeId, m => m.Adi);
                string xslt;
                // A missing embedded resource gives a null stream, the reader then throws, and the
                // catch reports a failed result.
                using (var kaynak = typeof(EfaturaSmart).Assembly.GetManifestResourceStream("irsaliye.xslt"))
                using (var okuyucu = new StreamReader(kaynak))
                    xslt = okuyucu.ReadToEnd();
                // Date and time both come from the note's Tarih; the date string is reused for the
                // issue date and the document reference.
                string tarih = string.Format("{0:yyyy-MM-dd}", irsaliye.Tarih);
                // The type code is fixed to SEVK and the Shipment ID to "1". Quantities use up to
                // three decimals without trailing zeros: 2.5 gives "2.5", 3 gives "3", and null
                // gives "0". Each line's order line reference repeats its 1-based line number.
                // These party identifications carry no schemeID attribute, unlike the invoice
                // parties.
                var ubl = new UblIrsaliye
                {
                    ProfileID = senaryo,
                    ID = irsaliyeNo,
                    UUID = uuid,
                    IssueDate = tarih,
                    IssueTime = string.Format("{0:HH:mm:ss}", irsaliye.Tarih),
                    DespatchAdviceTypeCode = "SEVK",
                    Note = irsaliye.Aciklama ?? "",
                    LineCountNumeric = satirlar.Count,
                    AdditionalDocumentReference = new UblBelgeReferansi
                    {
                        ID = uuid,
                        IssueDate = tarih,
                        Attachment = new UblEk { EmbeddedDocumentBinaryObject = new UblGomuluBelge { filename = irsaliyeNo + ".xslt", Value = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(xslt)) } }
                    },
                    DespatchSupplierParty = new UblTarafKapsami { Party = UblTaraf.Olustur(sirket.VNo ?? sirket.TckNo, sirket.TicariUnvani ?? sirket.Adi) },
                    DeliveryCustomerParty = new UblTarafKapsami { Party = UblTaraf.Olustur(cari.SirketTuru == 0 ? cari.TckNo : cari.VergiNo, cari.Adi) },
                    Shipment = new UblSevkiyat { ID = "1" },
                    DespatchLine = satirlar.Select((d, i) => new UblIrsaliyeSatiri
                    {
                        ID = (i + 1).ToString(),
                        DeliveredQuantity = new UblMiktar { unitCode = d.Brm ?? "C62", Value = (d.Miktar ?? 0m).ToString("0.###", CultureInfo.InvariantCulture) },
                        OrderLineReference = new UblSiparisSatiri { LineID = (i + 1).ToString() },
                        Item = new UblMal { Name = d.MalzemeId.HasValue && malzemeler.ContainsKey((int)d.MalzemeId.Value) ? malzemeler[(int)d.MalzemeId.Value] : d.Aciklama }
                    }).ToArray()
                };
                // Serialisation is left to CreateXmlEirsaliye, which gets the filled object and
                // the issue time in both of its last two arguments.
                return IslemResult<string>.Success(CreateXmlEirsaliye(ubl, ubl.IssueTime, ubl.IssueTime));
            }
            catch (Exception ex)
            {
                // Any exception becomes a failed result prefixed with the UBL creation message.
                return IslemResult<string>.Fail("UBL oluşturulamadı: " + ex.Message);
            }
        }

        /// <summary>Builds the despatch note's UBL, checks it and sends it through the integrator's despatch service.</summary>
        public IslemResult<bool> hizliEIrsaliyeGonderQuantum(Sirketler sirket, string senaryo, string irsaliyeNo, string uuid, bool guncelle, int irsaliyeId, Erp_EntitiyEntities erp)
        {
            try
            {
                // The XML is built first, so a missing note or account stops the send before any
                // service call.
                var olusturma = CreateUblEirsaliyeQuantum(sirket, erp, senaryo, irsaliyeNo, uuid, irsaliyeId, false);
                if (olusturma.hata)
                    return IslemResult<bool>.Fail(olusturma.mesaj);
                // First cannot miss here because the build above already failed on a missing note;
                // the account may still be null, which leaves the destination label null.
                var irsaliye = erp.MalzemeFisleri.First(f => f.Id == irsaliyeId);
                var cari = erp.Cariler.FirstOrDefault(c => c.CariId == irsaliye.CariId);
                var istemci = new DespatchWSService.DespatchWSClient();
                // The check and the send share one credential scope.
                using (Kimlik(istemci.InnerChannel, sirket))
                {
                    // The check must return code "000"; any other code fails with its explanation
                    // and cause, and nothing is sent.
                    var kontrol = istemci.controlDespatchXML(olusturma.Data);
                    if (!kontrol.code.Equals("000"))
                        return IslemResult<bool>.Fail(kontrol.explanation + "  " + kontrol.cause);
                    // Sender label from the company, receiver label from the account, the built
                    // XML, and the date as yyyy-MM-dd; localId is sent empty.
                    var belge = new DespatchWSService.InputDocument
                    {
                        sourceUrn = sirket.EfaturaGondericiEtiketi,
                        destinationUrn = cari?.EfaturaPkEtiketi,
                        xmlContent = olusturma.Data,
                        documentUUID = uuid,
                        documentId = irsaliyeNo,
                        documentDate = string.Format("{0:yyyy-MM-dd}", irsaliye.Tarih),
                        localId = ""
                    };
                    var cevap = istemci.sendDespatch(new[] { belge });
                    // Only one document is sent, so only the first response is checked; a code
                    // other than "000" fails before the database is touched.
                    if (!cevap[0].code.Equals("000"))
                        return IslemResult<bool>.Fail(cevap[0].explanation + "  " + cevap[0].cause);
                }
                // The e-despatch record with this UUID, if any, stores the sent XML as UTF-8 bytes
                // and is marked sent; the note is marked sent either way, and one SaveChanges
                // writes both.
                var kayit = erp.EIrsaliyeler.FirstOrDefault(e => e.UUID == uuid);
                if (kayit != null)
                {
                    kayit.XmlUbl = System.Text.Encoding.UTF8.GetBytes(olusturma.Data);
                    kayit.GibeGonderildi = true;
                }
                irsaliye.GibeGonderildi = true;
                erp.SaveChanges();
                return IslemResult<bool>.Success(true);
            }
            catch (Exception ex)
            {
                // Exceptions here, including one from SaveChanges after the send, return a failed
                // result with the exception message.
                return IslemResult<bool>.Fail(ex.Message);
            }
        }
    }

    /// <summary>
    /// Root of the despatch advice in the DespatchAdvice namespace; each property is written as a
    /// child element in the namespace given on it. UBLVersionID and CustomizationID have defaults,
    /// and CopyIndicator, never set, is written as false.
    /// </summary>
    [XmlRoot("DespatchAdvice", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:DespatchAdvice-2")]
    public class UblIrsaliye
    {
        [XmlElement(Namespace = Ubl.Cbc)] public string UBLVersionID { get; set; } = "2.1";
        [XmlElement(Namespace = Ubl.Cbc)] public string CustomizationID { get; set; } = "TR1.2.1";
        [XmlElement(Namespace = Ubl.Cbc)] public string ProfileID { get; set; }
        [XmlElement(Namespace = Ubl.Cbc)] public string ID { get; set; }
        [XmlElement(Namespace = Ubl.Cbc)] public bool CopyIndicator { get; set; }
        [XmlElement(Namespace = Ubl.Cbc)] public string UUID { get; set; }
        [XmlElement(Namespace = Ubl.Cbc)] public string IssueDate { get; set; }
        [XmlElement(Namespace = Ubl.Cbc)] public string IssueTime { get; set; }
        [XmlElement(Namespace = Ubl.Cbc)] public string DespatchAdviceTypeCode { get; set; }
        [XmlElement(Namespace = Ubl.Cbc)] public string Note { get; set; }
        [XmlElement(Namespace = Ubl.Cbc)] public int LineCountNumeric { get; set; }
        [XmlElement(Namespace = Ubl.Cac)] public UblBelgeReferansi AdditionalDocumentReference { get; set; }
        [XmlElement(Namespace = Ubl.Cac)] public UblTarafKapsami DespatchSupplierParty { get; set; }
        [XmlElement(Namespace = Ubl.Cac)] public UblTarafKapsami DeliveryCustomerParty { get; set; }
        [XmlElement(Namespace = Ubl.Cac)] public UblSevkiyat Shipment { get; set; }
        /// <summary>
        /// An array marked XmlElement is written as one DespatchLine element per line, with no
        /// wrapping element.
        /// </summary>
        [XmlElement(Namespace = Ubl.Cac)] public UblIrsaliyeSatiri[] DespatchLine { get; set; }
    }

    /// <summary>
    /// The namespace URIs are constants because attribute arguments must be compile-time constants.
    /// </summary>
    public static class Ubl
    {
        public const string Cac = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2";
        public const string Cbc = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2";
    }

    /// <summary>
    /// Reference element that carries the embedded XSLT in its attachment.
    /// </summary>
    public class UblBelgeReferansi
    {
        [XmlElement(Namespace = Ubl.Cbc)] public string ID { get; set; }
        [XmlElement(Namespace = Ubl.Cbc)] public string IssueDate { get; set; }
        [XmlElement(Namespace = Ubl.Cac)] public UblEk Attachment { get; set; }
    }

    public class UblEk
    {
        [XmlElement(Namespace = Ubl.Cbc)] public UblGomuluBelge EmbeddedDocumentBinaryObject { get; set; }
    }

    /// <summary>
    /// Embedded file: the defaults fill the UTF-8, Base64 and mime attributes, filename is set per
    /// document, and Value is written as the element's text.
    /// </summary>
    public class UblGomuluBelge
    {
        [XmlAttribute] public string characterSetCode { get; set; } = "UTF-8";
        [XmlAttribute] public string encodingCode { get; set; } = "Base64";
        [XmlAttribute] public string filename { get; set; }
        [XmlAttribute] public string mimeCode { get; set; } = "application/xml";
        [XmlText] public string Value { get; set; }
    }

    public class UblTarafKapsami
    {
        [XmlElement(Namespace = Ubl.Cac)] public UblTaraf Party { get; set; }
    }

    public class UblTaraf
    {
        [XmlElement(Namespace = Ubl.Cac)] public UblKimlik PartyIdentification { get; set; }
        [XmlElement(Namespace = Ubl.Cac)] public UblAd PartyName { get; set; }

        /// <summary>
        /// Builds a party from an identity number and a name; it is used for both the supplier and
        /// the customer.
        /// </summary>
        internal static UblTaraf Olustur(string kimlikNo, string unvan)
        {
            return new UblTaraf
            {
                PartyIdentification = new UblKimlik { ID = kimlikNo },
                PartyName = new UblAd { Name = unvan }
            };
        }
    }

    public class UblKimlik
    {
        [XmlElement(Namespace = Ubl.Cbc)] public string ID { get; set; }
    }

    public class UblAd
    {
        [XmlElement(Namespace = Ubl.Cbc)] public string Name { get; set; }
    }

    public class UblSevkiyat
    {
        [XmlElement(Namespace = Ubl.Cbc)] public string ID { get; set; }
    }

    public class UblIrsaliyeSatiri
    {
        [XmlElement(Namespace = Ubl.Cbc)] public string ID { get; set; }
        [XmlElement(Namespace = Ubl.Cbc)] public UblMiktar DeliveredQuantity { get; set; }
        [XmlElement(Namespace = Ubl.Cac)] public UblSiparisSatiri OrderLineReference { get; set; }
        [XmlElement(Namespace = Ubl.Cac)] public UblMal Item { get; set; }
    }

    /// <summary>
    /// Quantity with the unit code as an attribute and the formatted number as the element's text.
    /// </summary>
    public class UblMiktar
    {
        [XmlAttribute] public string unitCode { get; set; }
        [XmlText] public string Value { get; set; }
    }

    /// <summary>
    /// Order line reference whose LineID repeats the despatch line's number.
    /// </summary>
    public class UblSiparisSatiri
    {
        [XmlElement(Namespace = Ubl.Cbc)] public string LineID { get; set; }
    }

    public class UblMal
    {
        [XmlElement(Namespace = Ubl.Cbc)] public string Name { get; set; }
    }
}
