/*
 * Request pairing a record Id with the boolean Onaylandi flag.
 */
namespace RenraLix.Models.Talep
{
    public class PutTalepDurumGuncelleRequest
    {
        public int Id { get; set; }
        public bool Onaylandi { get; set; }
    }
}
