/*
 * Carries only a version string.
 */
namespace RenraLix.Models.Erp
{
    public class SystemDataViewModel
    {
        public string Versiyon { get; set; }
    }
}
