namespace ErpEntityLibrary
{
    public partial class MalzemeDokumanBelge { }
}
