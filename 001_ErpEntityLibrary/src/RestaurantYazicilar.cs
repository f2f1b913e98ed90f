namespace ErpEntityLibrary
{
    public partial class RestaurantYazicilar { }
}
