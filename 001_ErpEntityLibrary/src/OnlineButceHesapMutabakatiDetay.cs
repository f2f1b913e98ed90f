namespace ErpEntityLibrary
{
    public partial class OnlineButceHesapMutabakatiDetay { }
}
