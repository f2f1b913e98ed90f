namespace ErpEntityLibrary
{
    public partial class UretimDetaylariMasraflar { }
}
