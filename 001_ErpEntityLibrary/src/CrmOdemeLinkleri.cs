namespace ErpEntityLibrary
{
    public partial class CrmOdemeLinkleri { }
}
