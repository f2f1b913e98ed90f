namespace ErpEntityLibrary
{
    public partial class Ulkeler { }
}
