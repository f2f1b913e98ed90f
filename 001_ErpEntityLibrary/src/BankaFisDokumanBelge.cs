namespace ErpEntityLibrary
{
    public partial class BankaFisDokumanBelge { }
}
