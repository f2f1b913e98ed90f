namespace ErpEntityLibrary
{
    public partial class EnflasyonYiUfeTablosu { }
}
