namespace ErpEntityLibrary
{
    public partial class OnlineButceHesapMutabakati { }
}
