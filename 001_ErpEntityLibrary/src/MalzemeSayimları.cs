namespace ErpEntityLibrary
{
    public partial class MalzemeSayimları { }
}
