namespace ErpEntityLibrary
{
    public partial class PersonelVardiya { }
}
