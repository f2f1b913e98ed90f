namespace ErpEntityLibrary
{
    public partial class HksBildirimcininYaptigiBildirimler { }
}
