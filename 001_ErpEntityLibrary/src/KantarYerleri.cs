namespace ErpEntityLibrary
{
    public partial class KantarYerleri { }
}
