namespace ErpEntityLibrary
{
    public partial class UretimKaliteKontrolSonuc { }
}
