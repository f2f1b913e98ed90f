namespace ErpEntityLibrary
{
    public partial class ZiraatAraziSahiplikSekli { }
}
