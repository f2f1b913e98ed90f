namespace ErpEntityLibrary
{
    public partial class WebPaketElsaVia { }
}
