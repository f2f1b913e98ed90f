namespace ErpEntityLibrary
{
    public partial class DepoYuklemeFis { }
}
