/*
 * Holds monthly service totals. Income and expense are nullable, so a month with no data can carry
 * null.
 */
namespace RenraLix.Models.Invoice
{
    public class AylikHizmetToplamDto
    {
        public int Ay { get; set; }
        public string AyAdi { get; set; }
        public decimal? ToplamNetGelir { get; set; }
        public decimal? ToplamNetGider { get; set; }
    }
}
