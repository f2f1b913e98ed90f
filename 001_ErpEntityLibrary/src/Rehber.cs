namespace ErpEntityLibrary
{
    public partial class Rehber { }
}
