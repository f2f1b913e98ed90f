/*
 * Request to move items from CikisAmbarId to GirisAmbarId, with a header date, number and note.
 * Its Kalemler list gives, per line, the material, quantity, unit position and multiplier, a note
 * and serial ids.
 */
using System;
using System.Collections.Generic;

namespace RenraLix.Models.Malzeme;

public class PostAmbarTransferiRequest
{
    public int CikisAmbarId { get; set; }
    public int GirisAmbarId { get; set; }
    public DateTime Tarih { get; set; }
    public string No { get; set; }
    public string Aciklama { get; set; }
    public List<AmbarTransferiKalemDto> Kalemler { get; set; }
}

public class AmbarTransferiKalemDto
{
    public int MalzemeId { get; set; }
    public decimal Miktar { get; set; }
    public int BrmSira { get; set; }
    public decimal BrmCarpani { get; set; }
    public string KalemAciklama { get; set; }
    /// <summary>
    /// SeriIds is its own list per line, and nothing in this type ties its length to Miktar.
    /// </summary>
    public List<int> SeriIds { get; set; }
}
