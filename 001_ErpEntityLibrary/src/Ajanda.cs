namespace ErpEntityLibrary
{
    public partial class Ajanda { }
}
