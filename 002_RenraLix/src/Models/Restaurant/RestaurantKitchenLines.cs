/*
 * Carries only a list of detail ids, which is null unless set.
 */
using System.Collections.Generic;

namespace RenraLix.Models.Restaurant
{
    public class RestaurantKitchenLines
    {
        public List<int> DetayIdler { get; set; }
    }
}
