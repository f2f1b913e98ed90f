namespace ErpEntityLibrary
{
    public partial class CekParcalama { }
}
