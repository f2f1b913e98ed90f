/*
 * Read shape for one staff work entry. It links MainId, an optional project and a staff member
 * with their names and department, and holds the date, full-day flags, entry and exit times as
 * text, a note and a decimal CalismaSuresi.
 */
using System;

namespace RenraLix.Models.Personel;

public class PersonelCalismaViewModel
{
    public int Id { get; set; }
    public int MainId { get; set; }
    public int? ProjeId { get; set; }
    /// <summary>
    /// ProjeAdi has an internal setter, so only this assembly can assign it, and ProjeId may be
    /// null.
    /// </summary>
    public string ProjeAdi { get; internal set; }
    public int PersonelId { get; set; }
    public string PersonelAdi { get; set; }
    public string PersonelSoyad { get; set; }
    public string PersonelAdiSoyadi { get; set; }
    public string DepartmanKodu { get; set; }
    public int DepartmanId { get; set; }
    public string DepartmanAdi { get; set; }
    public DateTime? Tarih { get; set; }
    public bool TamGun { get; set; }
    /// <summary>
    /// Entry and exit times are strings marked nullable, not time types, so parsing is left to
    /// whoever reads them.
    /// </summary>
    public string? GirisSaati { get; set; }
    public string? CikisSaati { get; set; }
    public bool? TamCalisma { get; set; }
    public string? Aciklama { get; set; }
    public decimal CalismaSuresi { get; set; }
}
