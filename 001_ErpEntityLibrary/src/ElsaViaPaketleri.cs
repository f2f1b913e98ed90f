namespace ErpEntityLibrary
{
    public partial class ElsaViaPaketleri { }
}
