namespace ErpEntityLibrary
{
    public partial class Personelizin { }
}
