/*
 * Returns the cari list and the cari groups with ToplamBorc and ToplamAlacak totals. Neither list
 * has an initializer, so both start null.
 */
using RenraLix.Utilities;
using System.Collections.Generic;

namespace RenraLix.Models.Cari
{
    public class GetAllCarilerResponse
    {
        public List<CariHesap> Cariler { get; set; }
        public List<CariGrubu> CariGruplari { get; set; }

        public decimal ToplamBorc { get; set; }
        public decimal ToplamAlacak { get; set; }
    }
}
