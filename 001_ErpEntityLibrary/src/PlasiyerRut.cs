namespace ErpEntityLibrary
{
    public partial class PlasiyerRut { }
}
