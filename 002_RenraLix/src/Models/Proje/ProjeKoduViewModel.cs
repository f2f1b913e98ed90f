/*
 * Read shape for a project code. It carries the id, code, name and note, an image as a string,
 * location and company texts, and optional start and end dates.
 */
using System;

namespace RenraLix.Models.Proje
{
    public class ProjeKoduViewModel
    {
        public int Id { get; set; }
        public string Kodu { get; set; }
        public string Adi { get; set; }
        public string Not { get; set; }
        public string ResimStr { get; set; }
        public string InsaatMahalle { get; set; }
        public string InsaatSirket { get; set; }
        public string InsaatIl { get; set; }
        public string InsaatIlce { get; set; }
        public string InsaatUlke { get; set; }
        public DateTime? BaslamaTarihi { get; set; }
        public DateTime? BitirmeTarihi { get; set; }
        /// <summary>
        /// InsaatAda and Sirketadi have internal setters, so only this assembly can assign them.
        /// </summary>
        public string InsaatAda { get; internal set; }
        public string Sirketadi { get; internal set; }
    }
}
