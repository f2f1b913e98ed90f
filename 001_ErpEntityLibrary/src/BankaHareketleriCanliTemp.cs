namespace ErpEntityLibrary
{
    public partial class BankaHareketleriCanliTemp { }
}
