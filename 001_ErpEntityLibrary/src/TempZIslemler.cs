namespace ErpEntityLibrary
{
    public partial class TempZIslemler { }
}
