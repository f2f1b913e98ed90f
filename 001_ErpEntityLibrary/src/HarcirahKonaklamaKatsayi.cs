namespace ErpEntityLibrary
{
    public partial class HarcirahKonaklamaKatsayi { }
}
