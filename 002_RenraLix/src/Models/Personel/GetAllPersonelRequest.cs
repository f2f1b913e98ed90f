/*
 * Holds a single flag, KullaniciDepartmaninaGoreGetir, that shapes a staff list query.
 */
namespace RenraLix.Models.Personel
{
    public class GetAllPersonelRequest
    {
        public bool KullaniciDepartmaninaGoreGetir { get; set; }
    }
}
