namespace ErpEntityLibrary
{
    public partial class UretimAsamalariPersonel { }
}
