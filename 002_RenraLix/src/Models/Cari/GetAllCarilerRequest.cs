/*
 * Lists cari records with defaults: page 1, a size of 99999, Aktif true, sorting by "kod" in
 * "Artan" order, and an empty Turler array. RutGunu has no default and stays null.
 */
namespace RenraLix.Models.Cari
{
    public class GetAllCarilerRequest
    {
        public int Page { get; set; } = 1;
        public int Size { get; set; } = 99999;
        public string Search { get; set; } = "";
        public bool? Aktif { get; set; } = true;
        public string SiralamaAlani { get; set; } = "kod";
        public string SiralamaTipi { get; set; } = "Artan";
        public int[] Turler { get; set; } = new int[0];

        public bool TemsilciyeGoreCariGetir { get; set; }
        public int? RutGunu { get; set; }
    }
}
