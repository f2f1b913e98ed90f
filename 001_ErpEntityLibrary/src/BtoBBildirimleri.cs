namespace ErpEntityLibrary
{
    public partial class BtoBBildirimleri { }
}
