namespace ErpEntityLibrary
{
    public partial class UretimRecetesiTemelOrtakUretilecekMalzeme { }
}
