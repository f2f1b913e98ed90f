namespace ErpEntityLibrary
{
    public partial class BelgeDetayFarkHizmetYansitmaGelirleri { }
}
