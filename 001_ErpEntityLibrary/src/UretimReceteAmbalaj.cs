namespace ErpEntityLibrary
{
    public partial class UretimReceteAmbalaj { }
}
