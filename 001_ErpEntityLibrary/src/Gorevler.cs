namespace ErpEntityLibrary
{
    public partial class Gorevler { }
}
