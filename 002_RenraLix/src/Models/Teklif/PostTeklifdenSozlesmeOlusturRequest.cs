/*
 * Request naming a TeklifId plus SozlesmeNo, SozlesmeTarihi, Aciklama and OdemePlanlari, a list
 * that reuses the SozlesmeOdemePlaniDetay row type.
 */
using System;
using System.Collections.Generic;
namespace RenraLix.Models.Teklif
{
    public class PostTeklifdenSozlesmeOlusturRequest
    {
        public int Id { get; set; }
        public int TeklifId { get; set; }
        public string SozlesmeNo { get; set; }
        public DateTime SozlesmeTarihi { get; set; }
        public string Aciklama { get; set; }
        public List<SozlesmeOdemePlaniDetay> OdemePlanlari { get; set; }
    }
}
