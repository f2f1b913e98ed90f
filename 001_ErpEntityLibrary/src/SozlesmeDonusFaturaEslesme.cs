namespace ErpEntityLibrary
{
    public partial class SozlesmeDonusFaturaEslesme { }
}
