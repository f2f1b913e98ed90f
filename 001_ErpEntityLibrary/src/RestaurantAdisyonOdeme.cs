namespace ErpEntityLibrary
{
    public partial class RestaurantAdisyonOdeme { }
}
