/*
 * Work station row with the code and name of two depots. The matching depot ids have internal
 * setters, so only this assembly fills them.
 */
namespace RenraLix.Models.Uretim
{
    public class IsIstasyonViewModel
    {
        public int Id { get; set; }
        public string Adi { get; set; }
        public string HammaddeTuketimDeposuKodu { get; set; }
        public string HammaddeTuketimDeposuAdi { get; set; }
        public string UretimdenCikisDeposuKodu { get; set; }
        public string UretimdenCikisDeposuAdi { get; set; }

        public int UretimdenCikisDeposuId { get; internal set; }
        public int HammaddeTuketimDeposuId { get; internal set; }
    }
}
