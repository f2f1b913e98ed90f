namespace ErpEntityLibrary
{
    public partial class MezbaaKantarlar { }
}
