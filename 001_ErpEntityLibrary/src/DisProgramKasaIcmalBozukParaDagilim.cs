namespace ErpEntityLibrary
{
    public partial class DisProgramKasaIcmalBozukParaDagilim { }
}
