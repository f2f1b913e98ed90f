namespace ErpEntityLibrary
{
    public partial class SozlesmeTurDigerPeryod { }
}
