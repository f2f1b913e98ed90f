namespace ErpEntityLibrary
{
    public partial class ElsaViaBildirimleri { }
}
