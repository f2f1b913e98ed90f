namespace ErpEntityLibrary
{
    public partial class EfaturaOzelKodAciklamaEsleme { }
}
