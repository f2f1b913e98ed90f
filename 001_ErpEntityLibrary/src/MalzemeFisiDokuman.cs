/*
 * Attachment row keyed by Id tied to a FisId, storing file content with its name, type, extension,
 * upload location, description, user id and session code.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class MalzemeFisiDokuman
    {
        [Key]
        public int Id { get; set; }
        public int FisId { get; set; }
        public int BelgeTuru { get; set; }
        /// <summary>
        /// Belge holds the raw file bytes; as a reference type it may be null.
        /// </summary>
        public byte[] Belge { get; set; }
        public string DosyaAdi { get; set; }
        public string DosyaTuru { get; set; }
        public string Uzanti { get; set; }
        public string YuklemeKonumu { get; set; }
        public string BelgeTuruYazi { get; set; }
        public string Aciklama { get; set; }
        public int KullaniciId { get; set; }
        public string SessionCode { get; set; }
    }
}
