namespace ErpEntityLibrary
{
    public partial class UretimReceteCikanYanUrunler { }
}
