/*
 * Create-or-update body for a reservation confirmation attempt, with the call time, follow-up
 * time, customer answer, type and status texts, and an optional RezervasyonId.
 */
using System;

namespace RenraLix.Models.Restaurant
{
    public class CreateOrUpdateRezervasyonTeyitRequest
    {
        public int Id { get; set; }
        public string Aciklama { get; set; }
        public bool? Aktif { get; set; }
        public DateTime? AramaZamani { get; set; }
        public string MusteriCevabi { get; set; }
        public int? RezervasyonId { get; set; }
        public DateTime? SonrakiTakipZamani { get; set; }
        public string TeyitDurumu { get; set; }
        public string TeyitTipi { get; set; }
    }
}
