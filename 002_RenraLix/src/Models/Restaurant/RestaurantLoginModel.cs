/*
 * Login result for the restaurant side, with a Token and optional TokenExtDate, admin and waiter
 * flags, six FastSellRestaurant permission flags, user and ambar texts and a CrmUrl.
 */
using System;

namespace RenraLix.Models.Restaurant
{
    public class RestaurantLoginModel
    {
        public bool AdminYetki { get; set; }
        public DateTime? TokenExtDate { get; set; }
        public string Token { get; set; }
        public bool RestaurantGarson { get; set; }
        public bool FastSellRestaurantAdisyonKapat { get; set; }
        public bool FastSellRestaurantAdisyonSil { get; set; }
        public bool FastSellRestaurantAdisyonYaz { get; set; }
        public bool FastSellRestaurantFiyat { get; set; }
        public bool FastSellRestaurantIkramIade { get; set; }
        public bool FastSellRestaurantYazilanMiktarDegisim { get; set; }
        /// <summary>
        /// KullaniciAdi, AdiSoyadi and AktifAmbarKodu have internal setters, so only this assembly
        /// can fill them.
        /// </summary>
        public string KullaniciAdi { get; internal set; }
        public string AdiSoyadi { get; internal set; }
        public string AktifAmbarKodu { get; internal set; }
        public string CrmUrl { get; set; }
    }
}
