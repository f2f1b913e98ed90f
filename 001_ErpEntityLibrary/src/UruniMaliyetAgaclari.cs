namespace ErpEntityLibrary
{
    public partial class UruniMaliyetAgaclari { }
}
