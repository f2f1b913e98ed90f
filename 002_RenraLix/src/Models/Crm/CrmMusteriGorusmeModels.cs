/*
 * Pairs a view model and a request for CrmMusteriGorusme records. The request identifies the party
 * only by the CariAdi text plus contact and address fields. The view also carries CariId,
 * CariKodu, PlasiyerId, GorusmeYapan, Durumu and SonDurumZamani, which the request cannot set. The
 * view's PlasiyerId, Il, Ilce, Vkno and Adres have internal setters, so only code in this assembly
 * assigns them.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace RenraLix.Models.Crm
{
    public class CrmMusteriGorusmeViewModel
    {
        public int Id { get; set; }
        public DateTime? Tarih { get; set; }
        public string CariAdi { get; set; }
        public string CariKodu { get; set; }
        public int? CariId { get; set; }
        public string GorusulenKisi { get; set; }
        public string GorusmeYapan { get; set; }
        public string Konu { get; set; }
        public string Aciklamalar { get; set; }
        public decimal? CiroHedefi { get; set; }
        /// <summary>
        /// OnemSeviyesi is a nullable short with no range check here. IletiOnayi is a nullable
        /// bool, so it has three states: true, false and not given.
        /// </summary>
        public short? OnemSeviyesi { get; set; }
        public bool? IletiOnayi { get; set; }
        public string ReferansTuruYazi { get; set; }
        public string Meslek { get; set; }
        public string Tel { get; set; }
        public string Email { get; set; }
        public string Durumu { get; set; }
        public DateTime? SonDurumZamani { get; set; }
        public int PlasiyerId { get; internal set; }
        public string Il { get; internal set; }
        public string Ilce { get; internal set; }
        public string Vkno { get; internal set; }
        public string Adres { get; internal set; }
    }

    public class CrmMusteriGorusmeRequest
    {
        public int Id { get; set; }
        public DateTime? Tarih { get; set; }
        public string CariAdi { get; set; }
        public string GorusulenKisi { get; set; }
        public string Konu { get; set; }
        public string Aciklamalar { get; set; }
        public decimal? CiroHedefi { get; set; }
        public short? OnemSeviyesi { get; set; }
        public bool? IletiOnayi { get; set; }
        public string ReferansTuruYazi { get; set; }
        public string Meslek { get; set; }
        public string Tel { get; set; }
        public string Email { get; set; }
        public string Il { get; set; }
        public string Ilce { get; set; }
        public string Vkno { get; set; }
        public string Adres { get; set; }
    }
}
