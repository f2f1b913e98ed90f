namespace ErpEntityLibrary
{
    public partial class PersonelAile { }
}
