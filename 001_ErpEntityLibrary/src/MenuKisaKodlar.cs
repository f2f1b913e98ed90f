namespace ErpEntityLibrary
{
    public partial class MenuKisaKodlar { }
}
