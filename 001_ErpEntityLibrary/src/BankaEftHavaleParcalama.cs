namespace ErpEntityLibrary
{
    public partial class BankaEftHavaleParcalama { }
}
