/*
 * Turns QR-code payload objects into JSON text. YeniQrcode has one method per payload type, and
 * each passes the object to Json.NET with indented formatting and null-ignoring settings, then
 * returns the string unchanged. Properties left null are left out of the JSON, so a caller
 * controls which fields appear by which ones it sets. JsonProperty attributes give the
 * rate-specific properties keys containing parentheses, which a C# identifier cannot hold. No
 * state is shared between calls.
 */
using Newtonsoft.Json;
using QRCoder;
using System;
using System.Data.SqlClient;
using System.Web;
using System.Security.Cryptography;
 

namespace ObroTia.ModulEdevlet
{
    public class YeniQrcode
    {
        /// <summary>
        /// With every property left null the result is "{}", and a null argument gives the text
        /// "null" rather than an exception.
        /// </summary>
        public string QrcodeStringEfaturaArsiv(QrCodeEfaturaArsiv arsiv)
        {
            string jsonStringResult = JsonConvert.SerializeObject(arsiv, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            return jsonStringResult;
        }
        /// <summary>
        /// Uses the same settings as the invoice method, so unset shipment fields such as plaka or
        /// tasiyicivkn simply don't appear in the output.
        /// </summary>
        public string QrcodeStringEirsaliye(QrCodeEirsaliye eirsaliye)
        {
            string jsonStringResult = JsonConvert.SerializeObject(eirsaliye, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            return jsonStringResult;
        }
    }

    public class QrCodeEfaturaArsiv
    {
        public string vkntckn { get; set; }
        public string avkntckn { get; set; }
        public string senaryo { get; set; }
        public string tip { get; set; }
        public string tarih { get; set; }
        public string no { get; set; }
        public string ettn { get; set; }
        public string parabirimi { get; set; }
        public string malhizmettoplam { get; set; }
        /// <summary>
        /// Written under the key kdvmatrah(20), and the C# property name never appears in the JSON;
        /// each pair below repeats this for 10, 1 and 0.
        /// </summary>
        [JsonProperty("kdvmatrah(20)")]
        public string kdvmatrah20 { get; set; }
        [JsonProperty("hesaplanankdv(20)")]
        public string hesaplanankdv20 { get; set; }
        [JsonProperty("kdvmatrah(10)")]
        public string kdvmatrah10 { get; set; }
        [JsonProperty("hesaplanankdv(10)")]
        public string hesaplanankdv10 { get; set; }
        [JsonProperty("kdvmatrah(1)")]
        public string kdvmatrah1 { get; set; }
        [JsonProperty("hesaplanankdv(1)")]
        public string hesaplanankdv1 { get; set; }
        [JsonProperty("kdvmatrah(0)")]
        public string kdvmatrah0 { get; set; }
        [JsonProperty("hesaplanankdv(0)")]
        public string hesaplanankdv0 { get; set; }
        public string vergidahil { get; set; }
        public string odenecek { get; set; }
    }

    public class QrCodeEirsaliye
    {
        public string vkntckn { get; set; }
        public string avkntckn { get; set; }
        public string senaryo { get; set; }
        public string tip { get; set; }
        public string tarih { get; set; }
        public string no { get; set; }
        public string ettn { get; set; }
        public string sevktarihi { get; set; }
        public string sevkzamani { get; set; }
        public string tasiyicivkn { get; set; }
        public string plaka { get; set; }
    }

    public class QrCodeEmm
    {
        public string vkntckn { get; set; }
        public string avkntckn { get; set; }
        public string senaryo { get; set; }
        public string tip { get; set; }
        /// <summary>
        /// Unlike tarih in the other classes, this is a DateTime, which is never null, so
        /// ignore-null settings would still write it in Json.NET's date format.
        /// </summary>
        public DateTime tarih { get; set; }
        public string no { get; set; }
        public string ettn { get; set; }
        public string parabirimi { get; set; }
        public string malhizmettoplam { get; set; }
        public string gvstopaj { get; set; }
        public string merafonu { get; set; }
        public string borsatescilucreti { get; set; }
        public string sgkprimkesintisi { get; set; }
        public string odenecek { get; set; }
    }
}
