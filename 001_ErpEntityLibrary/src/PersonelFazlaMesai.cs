namespace ErpEntityLibrary
{
    public partial class PersonelFazlaMesai { }
}
