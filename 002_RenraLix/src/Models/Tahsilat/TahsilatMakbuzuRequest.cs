namespace RenraLix.Models.Tahsilat
{
    /// <summary>
    /// Tahsilat makbuzu oluşturma isteği modeli.
    /// </summary>
    public class TahsilatMakbuzuRequest
    {
        /// <summary>
        /// A missing HareketId deserializes as 0.
        /// </summary>
        public int HareketId { get; set; }
    }
}
