/*
 * Nests the GerceklesmeDurumuTuru enum inside Siparisler through a second partial declaration.
 */
namespace ErpEntityLibrary
{
    public partial class Siparisler
    {
        /// <summary>Order fulfilment states (Siparisler.GerceklesmeDurumu).</summary>
        public enum GerceklesmeDurumuTuru
        {
            Bekliyor = 0,
            TamamlandıKapandı = 1
        }
    }
}
