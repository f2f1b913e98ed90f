namespace ErpEntityLibrary
{
    public partial class OzelRehberParametre { }
}
