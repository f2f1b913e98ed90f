namespace ErpEntityLibrary
{
    public partial class UretimKaliteKontrolKriterleri { }
}
