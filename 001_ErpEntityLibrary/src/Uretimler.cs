namespace ErpEntityLibrary
{
    public partial class Uretimler { }
}
