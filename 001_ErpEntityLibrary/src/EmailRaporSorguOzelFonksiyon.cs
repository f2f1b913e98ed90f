namespace ErpEntityLibrary
{
    public partial class EmailRaporSorguOzelFonksiyon { }
}
