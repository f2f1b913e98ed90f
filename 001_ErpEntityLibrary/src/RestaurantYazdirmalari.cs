/*
 * Data holder for one print record: the document type and id, when it was printed, by whom, the
 * printer name, and the outcome.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class RestaurantYazdirmalari
    {
        [Key]
        public int ID { get; set; }
        public int YazdirilacakBelgeTuru { get; set; }
        public int YazdirilacakBelgeId { get; set; }
        /// <summary>
        /// Basarili is bool?, so null is a third state beside true and false.
        /// </summary>
        public bool? Basarili { get; set; }
        public DateTime YazdirmaZamani { get; set; }
        public string Yazdiran { get; set; }
        public string YaziciAdi { get; set; }
    }
}
