namespace ErpEntityLibrary
{
    public partial class SozlesmeDetaylariHaricMalzemeTutulacaklar { }
}
