/*
 * Serves two authenticated GET endpoints that return dashboard data built by DashboardHelper: one
 * for fixed data scoped to company and user, one filtered by a period code. Each action
 * authenticates and opens the ERP connections through AuthenticationHelper, returns its error
 * response on failure, and otherwise builds the result inside both connections' lifetimes.
 */
using RenraLix.Helpers;
using RenraLix.Models.Dashboard;
using System.Net.Http;
using System.Web.Http;

namespace RenraLix.Controllers
{
    /// <summary>
    /// Dashboard veri controller'ı.
    /// </summary>
    public class DashboardController : ApiController
    {
        /// <summary>
        /// Statik dashboard verilerini getirir.
        /// GET /api/Dashboard/GetStatikDashboardData
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetStatikDashboardData()
        {
            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            // Both connections are disposed when the block exits, Erp first and then ErpSistem,
            // whether the helper returns or throws.
            using (auth.ErpSistem)
            using (auth.Erp)
            {
                var result = DashboardHelper.StatikVeriOlustur(auth.Erp, auth.Company.SirketKodu, auth.User);
                return Ok(result);
            }
        }

        /// <summary>
        /// Tarih bazlı dashboard verilerini getirir.
        /// GET /api/Dashboard/GetTarihBazliDashboardData?donem=2
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetTarihBazliDashboardData(int donem)
        {
            // Checked before authentication, so a value such as 11 or -1 gets a 400 without
            // opening any connection.
            if (donem < 0 || donem > 10)
                return BadRequest("donem parametresi 0-10 arasında olmalıdır (0: Bugün, 1: Bu Hafta, 2: Bu Ay, 3: Bu Çeyrek, 4: Bu Yıl, 5: Dün, 6: Geçen Hafta, 7: Geçen Ay, 8: Önceki Çeyrek, 9: Geçen Yıl, 10: Tümü).");

            var auth = AuthenticationHelper.AuthenticateAndSetupDatabase(this);
            if (!auth.IsSuccess)
                return AuthenticationHelper.ToAuthErrorResponse(auth);

            using (auth.ErpSistem)
            using (auth.Erp)
            {
                // Unlike the static call, this one passes no user, only the company code and the
                // period.
                var result = DashboardHelper.TarihBazliVeriOlustur(auth.Erp, auth.Company.SirketKodu, donem);
                return Ok(result);
            }
        }
    }
}
