/*
 * Holds computed and received VAT plus the payable and refundable amounts. All four are
 * independent settable decimals, and none is derived from another here.
 */
namespace RenraLix.Models.Dashboard
{
    public class KdvDurumuViewModel
    {
        public decimal HesaplananKdv { get; set; }
        public decimal AlinanKdv { get; set; }
        public decimal KdvOdenecek { get; set; }
        public decimal KdvIadeAlacagi { get; set; }
    }
}
