namespace ErpEntityLibrary
{
    public partial class PersonelHarcirahHareket { }
}
