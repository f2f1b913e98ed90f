/*
 * One production entry for a work-order operation, with ids for order, tree and machine, completed
 * and scrap quantities, and setup and run times. The serial fields and the nullable operation id
 * have internal setters, so only code in this assembly assigns them.
 */
using System;

namespace RenraLix.Models.Uretim
{
    public class UrunAgacIsEmirOperasyonUretimViewModel
    {
        public int Id { get; set; }
        public int UrunAgaciIsEmriId { get; set; }
        public DateTime Tarih { get; set; }
        public int UrunAgaciId { get; set; }
        public int MakineTezgahId { get; set; }
        public string MakineTezgahAdi { get; set; }
        public decimal TamamlananMiktar { get; set; }
        public int OperasyonSirasi { get; set; }
        public int OperasyonId { get; set; }
        public string OperasyonAdi { get; set; }
        public string UrunAgaciAdi { get; set; }
        public string FireNedeni { get; set; }
        public decimal FireMiktari { get; set; }
        /// <summary>
        /// Durations are decimal here, while PostUrunAgacIsEmirOperasyonUretimGirisiRequest sends
        /// HazirlikSure and GercekSure as int minutes.
        /// </summary>
        public decimal HazirlikGecenSure { get; set; }
        public decimal GercekSureDk { get; set; }
        public bool SeriliLotOlusacak { get; set; }

        public int? UrunAgacIsemirleriOperasyonId { get; internal set; }
        public string SeriNo1 { get; internal set; }
        public string SeriNo2 { get; internal set; }
        public string SaseNo { get; internal set; }
        public string SeriNo3 { get; internal set; }
    }
}
