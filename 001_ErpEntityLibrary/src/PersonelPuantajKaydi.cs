namespace ErpEntityLibrary
{
    public partial class PersonelPuantajKaydi { }
}
