namespace ErpEntityLibrary
{
    public partial class ParametreCariHesap { }
}
