namespace ErpEntityLibrary
{
    public partial class RestaurantHizliSatisButonlari { }
}
