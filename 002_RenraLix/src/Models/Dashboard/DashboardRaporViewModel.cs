/*
 * Describes one coded, named report row with net, tax and gross amounts. Unlike the expense
 * variant, all of its values are publicly settable.
 */
namespace RenraLix.Models.Dashboard
{
    public class DashboardRaporViewModel
    {
        public string Kod { get; set; }
        public string Ad { get; set; }
        public decimal Net { get; set; }
        public decimal Kdv { get; set; }
        public decimal Genel { get; set; }
    }
}
