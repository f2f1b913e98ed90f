namespace RenraLix.Models.Tahsilat
{
    /// <summary>
    /// Tediye makbuzu oluşturma isteği modeli.
    /// </summary>
    public class TediyeMakbuzuRequest
    {
        /// <summary>
        /// A missing HareketId deserializes as 0.
        /// </summary>
        public int HareketId { get; set; }
    }
}
