namespace ErpEntityLibrary
{
    public partial class PersonelKesintiler { }
}
