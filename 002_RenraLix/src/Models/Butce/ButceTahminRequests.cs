/*
 * Defines the create-or-update payload for a budget estimate and a separate approval payload. In
 * both, Id is a plain int, so an unset Id arrives as 0.
 */
using System;

namespace RenraLix.Models.Butce
{
    public class CreateOrUpdateButceTahminRequest
    {
        public int Id { get; set; }
        public DateTime? Tarih { get; set; }
        public string Tur { get; set; }
        public string HedefTuru { get; set; }
        public decimal HedefTutar { get; set; }
        public string Aciklama { get; set; }
    }

    public class PostButceTahminOnayRequest
    {
        public int Id { get; set; }
        public bool Onaylandi { get; set; }
    }
}
