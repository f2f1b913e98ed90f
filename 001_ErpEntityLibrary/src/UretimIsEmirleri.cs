namespace ErpEntityLibrary
{
    public partial class UretimIsEmirleri { }
}
