namespace ErpEntityLibrary
{
    public partial class FiyatFarkiParametre { }
}
