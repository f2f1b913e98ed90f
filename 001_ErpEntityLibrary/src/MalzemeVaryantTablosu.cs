namespace ErpEntityLibrary
{
    public partial class MalzemeVaryantTablosu { }
}
