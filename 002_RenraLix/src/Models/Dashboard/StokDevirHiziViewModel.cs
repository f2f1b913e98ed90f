/*
 * Holds an overall turnover rate and its equivalent in days, plus a list of monthly entries that
 * starts empty.
 */
using System.Collections.Generic;

namespace RenraLix.Models.Dashboard
{
    public class StokDevirHiziViewModel
    {
        public decimal DevirHizi { get; set; }
        public decimal StokDevirSuresiGun { get; set; }
        /// <summary>
        /// Nothing in this class limits how many entries the list holds.
        /// </summary>
        public List<StokDevirAylikViewModel> SonOnAy { get; set; } = new();
    }
}
