using ErpEntityLibrary.Model;
using ErpEntityLibrary.Repository;
using System.Web.Http;
using static RenraLix.Helpers.AuthenticationHelper;

namespace RenraLix.Controllers
{
    public partial class CekController : ApiController
    {
    }
    /// <summary>
    /// Generic wrapper adding the cheque payload to the base outcome type's result fields.
    /// </summary>
    public class IslemResultCek<T> : IslemResultCek
    {
        /// <summary>
        /// Cheque data of type T returned alongside the operation outcome.
        /// </summary>
        public T Cekler { get; set; }
    }
}
