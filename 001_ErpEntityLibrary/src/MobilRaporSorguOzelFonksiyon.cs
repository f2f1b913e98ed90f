namespace ErpEntityLibrary
{
    public partial class MobilRaporSorguOzelFonksiyon { }
}
