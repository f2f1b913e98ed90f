namespace ErpEntityLibrary
{
    public partial class PersonelPuantajOnayli { }
}
