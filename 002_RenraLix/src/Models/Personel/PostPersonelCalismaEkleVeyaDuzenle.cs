/*
 * Body for adding or editing a work entry under MainId, for one staff member and project, with
 * entry and exit times as text, a TamGun flag and a note. Unlike the view model, ProjeId here is a
 * non-nullable int.
 */
namespace RenraLix.Models.Personel
{
    public class PostPersonelCalismaEkleVeyaDuzenle
    {
        public int MainId { get; set; }
        public int PersonelId { get; set; }
        public int ProjeId { get; set; }
        public string GirisSaat { get; set; }
        public string CikisSaat { get; set; }
        public bool TamGun { get; set; }
        public string Aciklama { get; set; }
    }
}
