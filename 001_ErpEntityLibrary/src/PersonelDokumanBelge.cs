namespace ErpEntityLibrary
{
    public partial class PersonelDokumanBelge { }
}
