namespace ErpEntityLibrary
{
    public partial class PerakendeTahsilatKasaFarklari { }
}
