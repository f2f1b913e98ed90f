/*
 * Groups four lists returned together: materials, groups, categories and subcategories, with the
 * last two sharing MalzemeKategori. No list is initialized, so each stays null until assigned.
 */
using System.Collections.Generic;
using RenraLix.Utilities;

namespace RenraLix.Models.Malzeme
{
    public class GetAllMalzemelerResponse
    {
       public List<Malzemeler> Malzemeler { get; set; }
       public List<MalzemeGrubu> Gruplar { get; set; }
       public List<MalzemeKategori> Kategoriler { get; set; }
       public List<MalzemeKategori> AltKategoriler { get; set; }
    }
}
