namespace ErpEntityLibrary
{
    public partial class PersonelIsYeriBolumleri { }
}
