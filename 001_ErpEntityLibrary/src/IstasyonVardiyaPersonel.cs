namespace ErpEntityLibrary
{
    public partial class IstasyonVardiyaPersonel { }
}
