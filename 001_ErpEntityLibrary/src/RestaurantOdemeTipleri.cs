using System;
using System.ComponentModel.DataAnnotations;

namespace ErpEntityLibrary
{
    public partial class RestaurantOdemeTipleri
    {
        [Key]
        public int Id { get; set; }
    }
}
