/*
 * Holds monthly net sales and purchase totals. Unlike the service variant, both are non-nullable
 * decimals.
 */
namespace RenraLix.Models.Invoice
{
    public class AylikNetToplamDto
    {
        public int Ay { get; set; }
        public string AyAdi { get; set; }
        public decimal ToplamNetSatis { get; set; }
        public decimal ToplamNetAlis { get; set; }
    }
}
