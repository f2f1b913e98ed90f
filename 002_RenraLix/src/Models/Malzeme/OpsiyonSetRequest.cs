/*
 * Three request shapes nest together. A set group has a GrupAdi, a set points to a group through
 * SetGrupId and carries a Detaylar list, and each detail points back to its set through
 * OzellikSetId.
 */
using System.Collections.Generic;

namespace RenraLix.Models.Malzeme;

public class OpsiyonSetGrubuRequest
{
    public int Id { get; set; }
    public string GrupAdi { get; set; }
}

public class OpsiyonSetRequest
{
    public int Id { get; set; }
    public int SetGrupId { get; set; }
    public string OzellikBaslik { get; set; }
    /// <summary>
    /// Detaylar has no initializer, so it is null unless the caller supplies a list.
    /// </summary>
    public List<OpsiyonDetayRequest> Detaylar { get; set; }
}

public class OpsiyonDetayRequest
{
    public int Id { get; set; }
    public int OzellikSetId { get; set; }
    public string Ozellik { get; set; }
    /// <summary>
    /// Varsayilan is a plain bool here, while the option view model has it as bool?, so a request
    /// always carries true or false.
    /// </summary>
    public bool Varsayilan { get; set; }
    public decimal? ExtraFiyat { get; set; }
    public int? ExtraFiyatDovizTuru { get; set; }
    public decimal? ExtraFiyatAlim { get; set; }
    public int? ExtraFiyatAlimDovizTuru { get; set; }
}
