namespace ErpEntityLibrary
{
    public partial class DisProgramKasaIcmalParaDagilim { }
}
