/*
 * Holds company-level data: three serial-number labels, an optional company type, tax and identity
 * numbers, and a CRM address.
 */
namespace RenraLix.Models.Erp
{
    public class SirketVerisiDto
    {
        public string SeriNo1Adi { get; set; }
        public string SeriNo2Adi { get; set; }
        public string SeriNo3Adi { get; set; }
        public int? SirketTuru { get; set; }
        public string Vkn { get; set; }
        public string Tckn { get; set; }
        public string CrmUrl { get; set; }
    }
}
