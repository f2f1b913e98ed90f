namespace ErpEntityLibrary
{
    public partial class OzelRehber { }
}
