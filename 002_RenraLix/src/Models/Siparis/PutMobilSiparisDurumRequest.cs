/*
 * Request carrying a record Id and the new MobilDurum integer.
 */
namespace RenraLix.Models.Siparis
{
    public class PutMobilSiparisDurumRequest
    {
        public int Id { get; set; }
        public int MobilDurum { get; set; }
    }
}
