namespace ErpEntityLibrary
{
    public partial class Appointments { }
}
