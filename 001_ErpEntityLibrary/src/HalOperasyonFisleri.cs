namespace ErpEntityLibrary
{
    public partial class HalOperasyonFisleri { }
}
