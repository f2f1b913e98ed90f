namespace ErpEntityLibrary
{
    public partial class MalzemeMusteriKodu { }
}
