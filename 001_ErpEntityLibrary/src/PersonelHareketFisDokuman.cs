namespace ErpEntityLibrary
{
    public partial class PersonelHareketFisDokuman { }
}
