namespace ErpEntityLibrary
{
    public partial class PersonelEkKazancTanimlari { }
}
