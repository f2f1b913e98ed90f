namespace ErpEntityLibrary
{
    public partial class PersonelPuantaj { }
}
