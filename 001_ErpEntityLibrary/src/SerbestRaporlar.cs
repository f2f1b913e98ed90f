namespace ErpEntityLibrary
{
    public partial class SerbestRaporlar { }
}
