namespace ErpEntityLibrary
{
    public partial class PersonelYillikIzınHakedisi { }
}
