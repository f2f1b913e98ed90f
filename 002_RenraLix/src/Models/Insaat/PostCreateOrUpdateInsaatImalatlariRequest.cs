/*
 * Create-or-update input for a production entry. It refers to type, account and project by id
 * rather than by name and sends the image as Base64 text.
 */
namespace RenraLix.Models.Insaat
{
    public class PostCreateOrUpdateInsaatImalatlariRequest
    {
        public int Id { get; set; }
        public int TurId { get; set; }
        public int CariId { get; set; }
        public string Aciklama { get; set; }
        public decimal Miktar { get; set; }
        public decimal BirimFiyat { get; set; }
        public int ProjeId { get; set; }
        public string ResimBase64 { get; set; }
    }
}
