namespace ErpEntityLibrary
{
    public partial class PersonelIsYerleri { }
}
