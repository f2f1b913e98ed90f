namespace ErpEntityLibrary
{
    public partial class IstasyonPompaSerbestHareketler { }
}
