namespace ErpEntityLibrary
{
    public partial class LantekIsYerlesim { }
}
