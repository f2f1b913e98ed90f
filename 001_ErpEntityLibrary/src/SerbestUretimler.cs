namespace ErpEntityLibrary
{
    public partial class SerbestUretimler { }
}
