namespace ErpEntityLibrary
{
    public partial class VeriAktarimSirketleri { }
}
