/*
 * List row for one POS entry. Only Id is publicly settable; the other fields are assigned inside
 * this assembly.
 */
namespace RenraLix.Models.Tahsilat
{
    /// <summary>
    /// Visa POS liste görünüm modeli.
    /// </summary>
    public class VisaPosViewModel
    {
        public int Id { get; set; }
        public string Adi { get; internal set; }
        public string Kodu { get; internal set; }
        public decimal Bakiye { get; internal set; }
        public decimal ToplamCiro { get; internal set; }
    }
}
