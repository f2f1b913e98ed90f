namespace ErpEntityLibrary
{
    public partial class RestaurantOdemeGorevleri { }
}
