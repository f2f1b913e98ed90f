namespace ErpEntityLibrary
{
    public partial class TeknolojiBolgeleri { }
}
