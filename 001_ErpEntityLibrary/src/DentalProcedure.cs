namespace ErpEntityLibrary
{
    public partial class DentalProcedure { }
}
