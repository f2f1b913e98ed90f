namespace ErpEntityLibrary
{
    public partial class PersonelDepertmanGorevleri { }
}
