namespace ErpEntityLibrary
{
    public partial class CekSenetBordroDokumanBelge { }
}
