namespace ErpEntityLibrary
{
    public partial class PersonelBordroSabitleri { }
}
