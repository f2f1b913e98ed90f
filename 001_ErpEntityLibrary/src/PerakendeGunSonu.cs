namespace ErpEntityLibrary
{
    public partial class PerakendeGunSonu { }
}
