namespace ErpEntityLibrary
{
    public partial class Tedaviler { }
}
