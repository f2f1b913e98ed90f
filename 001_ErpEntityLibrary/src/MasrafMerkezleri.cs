namespace ErpEntityLibrary
{
    public partial class MasrafMerkezleri { }
}
