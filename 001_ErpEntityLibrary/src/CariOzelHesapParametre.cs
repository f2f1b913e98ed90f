namespace ErpEntityLibrary
{
    public partial class CariOzelHesapParametre { }
}
