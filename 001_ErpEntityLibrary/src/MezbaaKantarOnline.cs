namespace ErpEntityLibrary
{
    public partial class MezbaaKantarOnline { }
}
