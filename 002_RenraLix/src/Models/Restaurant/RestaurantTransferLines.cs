/*
 * Names a target table and the list of detail ids to move to it.
 */
using System.Collections.Generic;

namespace RenraLix.Models.Restaurant
{
    public class RestaurantTransferLines
    {
        public int HedefMasaId { get; set; }
        public List<int> DetayIdler { get; set; }
    }
}
