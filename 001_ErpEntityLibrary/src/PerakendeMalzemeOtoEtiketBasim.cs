namespace ErpEntityLibrary
{
    public partial class PerakendeMalzemeOtoEtiketBasim { }
}
