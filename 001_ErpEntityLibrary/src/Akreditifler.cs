namespace ErpEntityLibrary
{
    public partial class Akreditifler { }
}
