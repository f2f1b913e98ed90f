/*
 * Filter set for a stock report: a date range, int codes for MalzemeDurumu, Birim and
 * MaliyetYontemi, and optional KategoriId and AmbarId that may be null.
 */
using System;

namespace RenraLix.Models.Malzeme;

public class MalzemeStokDurumRaporuRequest
{
    public DateTime BaslangicTarihi { get; set; }
    public DateTime BitisTarihi { get; set; }
    public int MalzemeDurumu { get; set; }
    public int? KategoriId { get; set; }
    public int? AmbarId { get; set; }
    public int Birim { get; set; }
    public int MaliyetYontemi { get; set; }
}
