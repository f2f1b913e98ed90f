namespace ErpEntityLibrary
{
    public partial class ProjeAsamaAdimYapilanlar { }
}
