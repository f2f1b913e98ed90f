namespace ErpEntityLibrary
{
    public partial class KaliteKontrolSabitleriRecete { }
}
