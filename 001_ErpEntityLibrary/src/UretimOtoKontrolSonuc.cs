namespace ErpEntityLibrary
{
    public partial class UretimOtoKontrolSonuc { }
}
