namespace ErpEntityLibrary
{
    public partial class DigerEntegrasyonParametreleri { }
}
