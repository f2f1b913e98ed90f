namespace ErpEntityLibrary
{
    public partial class MalzemeBirimlerDinamik { }
}
