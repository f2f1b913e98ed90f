namespace ErpEntityLibrary
{
    public partial class YemekCekleri { }
}
