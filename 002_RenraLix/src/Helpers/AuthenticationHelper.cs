/*
 * Authenticates Web API requests from a JWT carried in the "Auth" header and prepares the Entity
 * Framework contexts a request works with. TryValidateToken checks the signature, issuer, audience
 * and lifetime against GetTokenValidationParameters and reads the user id and company code claims.
 * FindUserByToken and AuthenticateAndSetupDatabase both build on it and then look the user up.
 * AuthenticateAndSetupDatabase also resolves the company, points a second context at that
 * company's own database when it has one, and collects the user's permitted sections. Failures
 * come back as an AuthResult with a message and a status code string, which ToAuthErrorResponse
 * turns into a plain-text HTTP response.
 */
using ErpEntityLibrary;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using System.Web.Http.Results;

namespace RenraLix.Helpers
{
    public class AuthenticationHelper
    {
        /// <summary>
        /// Status codes are stored as strings in AuthResult and are only turned back into numbers
        /// by ResolveHttpStatusCode.
        /// </summary>
        public const string StatusUnauthorized = "401";
        public const string StatusForbidden = "403";
        public const string StatusInternalServerError = "500";

        /// <summary>
        /// A new instance is built on every call. The key bytes come from
        /// TokenGenerator.SigningKey, so tokens signed with any other key fail validation. A zero
        /// ClockSkew rejects a token as soon as its expiry passes, with no grace period.
        /// </summary>
        public static TokenValidationParameters GetTokenValidationParameters()
        {
            var key = Encoding.UTF8.GetBytes(TokenGenerator.SigningKey);
            return new TokenValidationParameters
            {
                ValidateIssuer = true,
                ValidIssuer = "http://localhost",
                ValidateAudience = true,
                ValidAudience = "http://localhost",
                ValidateLifetime = true,
                ValidateIssuerSigningKey = true,
                IssuerSigningKey = new SymmetricSecurityKey(key),
                ClockSkew = TimeSpan.Zero
            };
        }

        /// <summary>
        /// Returns true only when validation passes and the KullaniciId claim parses as an int. The
        /// SIRKETKODU claim is copied as it is and may be null. On false, jwt is null and
        /// errorMessage holds a user-facing message.
        /// </summary>
        public static bool TryValidateToken(string tokenkey, out ValidatedJwt jwt, out string errorMessage)
        {
            jwt = null;
            errorMessage = null;

            if (string.IsNullOrWhiteSpace(tokenkey))
            {
                errorMessage = "Lütfen giriş yapınız.";
                return false;
            }

            try
            {
                var handler = new JwtSecurityTokenHandler();
                var principal = handler.ValidateToken(tokenkey, GetTokenValidationParameters(), out _);

                var id = principal.FindFirst("KullaniciId")?.Value;
                if (string.IsNullOrWhiteSpace(id) || !int.TryParse(id, out int kullaniciId))
                {
                    errorMessage = "Oturum geçersiz. Lütfen yeniden giriş yapınız.";
                    return false;
                }

                jwt = new ValidatedJwt
                {
                    KullaniciId = kullaniciId,
                    SirketKodu = principal.FindFirst("SIRKETKODU")?.Value
                };
                return true;
            }
            catch (SecurityTokenExpiredException)
            {
                // This catch has to stay ahead of the SecurityTokenException one because the
                // expired exception derives from it. Placed after it, expired tokens would get the
                // generic message.
                errorMessage = BuildExpiredTokenMessage(tokenkey);
                return false;
            }
            catch (SecurityTokenException)
            {
                errorMessage = "Oturum geçersiz. Lütfen yeniden giriş yapınız.";
                return false;
            }
            catch (Exception)
            {
                // Any other failure during validation also gives false instead of propagating to
                // the caller.
                errorMessage = "Kimlik doğrulama hatası.";
                return false;
            }
        }

        /// <summary>
        /// Returns null with errorMessage set when the token is rejected or no user has the token's
        /// id. Unlike AuthenticateAndSetupDatabase, it ignores the company claim and permissions.
        /// </summary>
        public static Kullanicilar FindUserByToken(Erp_EntitiyEntities erp, string tokenkey, out string errorMessage)
        {
            errorMessage = null;

            if (!TryValidateToken(tokenkey, out var jwt, out errorMessage))
            {
                return null;
            }

            var user = erp.Kullanicilar.FirstOrDefault(k => k.ID == jwt.KullaniciId);

            if (user == null)
            {
                errorMessage = "Oturum geçersiz veya süresi dolmuş. Lütfen yeniden giriş yapınız.";
                return null;
            }
            
            return user;
        }

        /// <summary>
        /// Example: a result with StatusCode "403" and a message produces a 403 response whose body
        /// is that message as UTF-8 text. A null message produces an empty body.
        /// </summary>
        public static IHttpActionResult ToAuthErrorResponse(AuthResult authResult)
        {
            if (authResult == null)
            {
                throw new ArgumentNullException(nameof(authResult));
            }

            var statusCode = ResolveHttpStatusCode(authResult.StatusCode);
            var response = new HttpResponseMessage(statusCode)
            {
                Content = new StringContent(authResult.ErrorMessage ?? string.Empty, Encoding.UTF8, "text/plain")
            };
            return new ResponseMessageResult(response);
        }

        /// <summary>
        /// Each failure path, including exceptions, returns the same AuthResult with IsSuccess
        /// false, so callers should branch on IsSuccess. The steps run in order: token, user,
        /// company, connection setup, then section permissions.
        /// </summary>
        public static AuthResult AuthenticateAndSetupDatabase(ApiController controller)
        {
            var result = new AuthResult();
            try
            {
                var tokenkey = "";
                var sirketkodu = "";
                var bolumList = new List<string>();
                var request = controller.Request;
                var headers = request.Headers;

                // When the header is sent more than once, only its first value is used.
                if (headers.Contains("Auth"))
                    tokenkey = headers.GetValues("Auth").First();
                else
                    return SetAuthFailure(result, "Lütfen giriş yapınız.", StatusUnauthorized);

                if (!TryValidateToken(tokenkey, out var jwt, out string tokenErrorMessage))
                {
                    return SetAuthFailure(result, tokenErrorMessage, StatusUnauthorized);
                }

                sirketkodu = jwt.SirketKodu;

                // This context reads the central catalog of users, companies and section
                // permissions. Proxies and lazy loading are turned off, so loaded entities are
                // plain objects and navigation properties stay unloaded.
                var ErpSistem = new Erp_EntitiyEntities();
                Utilities.Erp.SistemKatalogunuUygula(ErpSistem);
                ErpSistem.Configuration.ProxyCreationEnabled = false;
                ErpSistem.Configuration.LazyLoadingEnabled = false;
                ErpSistem.Database.CommandTimeout = 300;

                var user = ErpSistem.Kullanicilar.FirstOrDefault(k => k.ID == jwt.KullaniciId);

                if (user == null)
                {
                    return SetAuthFailure(result, "Oturum geçersiz veya süresi dolmuş. Lütfen yeniden giriş yapınız.", StatusUnauthorized);
                }

                var company = ErpSistem.Sirketler.Where(sirket => sirket.SirketKodu == sirketkodu).FirstOrDefault();

                if (company == null)
                {
                    return SetAuthFailure(result, "Şirket bilgileri bulunamadı!", StatusUnauthorized);
                }

                // The context starts with its default connection string. Only companies with
                // DatabaseAyri true get it replaced, so for every other company both contexts use
                // the same database.
                var erp_connection = new Erp_EntitiyEntities();
                List<KullaniciBolumYetki> _kullaniciBolum_list;
                // for certain companies with separate db we need to set the connection string to the company's db
                if (company.DatabaseAyri == true)
                {
                    var connectionString = Utilities.Erp.ReadConnectionString(company.DatabaseAdi);
                    // Example: for "Data Source=srv1;Initial Catalog=Db1;User ID=u;Password=p" the
                    // lookbehind patterns yield srv1, Db1, u and p. Each match stops at the next
                    // semicolon, and the key names are matched without regard to case.
                    var server_ip = System.Text.RegularExpressions.Regex
                                           .Match(connectionString, "(?<=Data Source=)[^;]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase)
                                           .Value;
                    var catalog_name = System.Text.RegularExpressions.Regex
                                             .Match(connectionString, "(?<=Initial Catalog=)[^;]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase)
                                             .Value;
                    var userId = System.Text.RegularExpressions.Regex
                                          .Match(connectionString, "(?<=User ID=)[^;]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    var password = System.Text.RegularExpressions.Regex
                                            .Match(connectionString, "(?<=Password=)[^;]+", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    string newConnectionString; 
                    // The SQL login is kept only when both a user and a password are found;
                    // otherwise the rebuilt string uses integrated security. In both cases MARS is
                    // turned on, and any other keys in the stored string are dropped.
                    if (userId.Success && password.Success)
                    {
                        var db_id = userId.Value;
                        var db_pass = password.Value;
                        newConnectionString = "Data Source=" + server_ip + ";Initial Catalog=" + catalog_name + ";User ID=" + db_id + ";Password=" + db_pass + ";MultipleActiveResultSets=True";
                    }
                    else
                    {
                        newConnectionString = "Data Source=" + server_ip + ";Initial Catalog=" + catalog_name + ";Integrated Security=True;MultipleActiveResultSets=True";
                    }
                    erp_connection.Database.Connection.ConnectionString = newConnectionString;

                    
                }
                erp_connection.Configuration.ProxyCreationEnabled = false;
                erp_connection.Configuration.LazyLoadingEnabled = false;
                erp_connection.Database.CommandTimeout = 300;
                // This hands the final connection string to DevExpressSqlContext, so it has to run
                // after the company-specific override above.
                DevExpressFunctions.DevExpressSqlContext.SetSqlConnectionString(erp_connection.Database.Connection.ConnectionString);

                // Only rows for this user and this company that have YetkiVar set count as granted
                // sections.
                _kullaniciBolum_list = ErpSistem.KullaniciBolumYetki
                                                          .Where(kb => kb.KullaniciId == user.ID && kb.SirketNo == company.SirketKodu && kb.YetkiVar == true)
                                                          .ToList();
                if (_kullaniciBolum_list == null || _kullaniciBolum_list.Count == 0)
                {
                    // Fallback for admins: when nothing matches for the company, every permission
                    // row of the user is taken, whatever its company or YetkiVar flag. A non-admin
                    // with no matching rows gets 403.
                    if (user.AdminYetki == true)
                    {
                        _kullaniciBolum_list = ErpSistem.KullaniciBolumYetki.Where(kb => kb.KullaniciId == user.ID).ToList();
                    }
                    if (_kullaniciBolum_list == null || _kullaniciBolum_list.Count == 0)
                    {
                        return SetAuthFailure(result, "Kullanıcı Yetkili Bölüm Bulunamadı.", StatusForbidden);
                    }
                }

                // Duplicate section numbers are collapsed, so each BolumNo appears once.
                bolumList.AddRange(_kullaniciBolum_list.Select(b => b.BolumNo).Distinct());


                result.IsSuccess = true;
                result.TokenKey = tokenkey;
                result.SirketKodu = sirketkodu;
                result.User = user;
                result.Company = company;
                // Both contexts are handed to the caller and are not disposed here.
                result.ErpSistem = ErpSistem;
                result.Erp = erp_connection;
                result.Bolumler = bolumList;

                return result;
            }
            catch (Exception ee)
            {
                // Errors from SQL Server or Entity Framework become 500, even when wrapped in
                // other exceptions. Any other exception, such as a missing request, becomes 401.
                if (IsDatabaseException(ee))
                {
                    return SetAuthFailure(result, "Veritabanı bağlantı hatası.", StatusInternalServerError);
                }
                else
                {
                    return SetAuthFailure(result, "Kimlik doğrulama hatası.", StatusUnauthorized);
                }
            }
        }

        private static AuthResult SetAuthFailure(AuthResult result, string message, string statusCode)
        {
            result.IsSuccess = false;
            result.ErrorMessage = message;
            result.StatusCode = statusCode;
            return result;
        }

        /// <summary>
        /// Example: "403" maps to Forbidden, and "500" to InternalServerError. Text that is empty,
        /// not numeric, or below 400 (such as "200") maps to Unauthorized.
        /// </summary>
        private static HttpStatusCode ResolveHttpStatusCode(string statusCode)
        {
            if (int.TryParse(statusCode, out int code) && code >= 400)
            {
                return (HttpStatusCode)code;
            }

            return HttpStatusCode.Unauthorized;
        }

        /// <summary>
        /// The whole InnerException chain is walked, so a SqlException wrapped inside an update or
        /// provider exception still counts.
        /// </summary>
        private static bool IsDatabaseException(Exception ex)
        {
            for (Exception current = ex; current != null; current = current.InnerException)
            {
                if (current is System.Data.SqlClient.SqlException)
                {
                    return true;
                }

                if (current is System.Data.Entity.Core.EntityException)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The token is read without validation only to get its expiry time for the message. Any
        /// read failure falls back to the generic text.
        /// </summary>
        private static string BuildExpiredTokenMessage(string tokenkey)
        {
            try
            {
                var handler = new JwtSecurityTokenHandler();
                if (handler.CanReadToken(tokenkey))
                {
                    var jwtToken = handler.ReadJwtToken(tokenkey);
                    // ValidTo is DateTime.MinValue when the token has no exp claim. In that case
                    // the generic message is returned.
                    if (jwtToken.ValidTo != DateTime.MinValue)
                    {
                        var expiryUtc = jwtToken.ValidTo;
                        var expiryLocal = expiryUtc.ToLocalTime();
                        return string.Format("Token süresi dolmuş ({0:dd.MM.yyyy HH:mm}). Yeniden giriş yapınız.", expiryLocal);
                    }
                }
            }
            catch
            {
            }

            return "Token süresi dolmuş. Yeniden giriş yapınız.";
        }

        public class AuthResult
        {
            public bool IsSuccess { get; set; }
            public string ErrorMessage { get; set; }
            public string TokenKey { get; set; }
            public string SirketKodu { get; set; }
            public List<string> Bolumler { get; set; }
            public Kullanicilar User { get; set; }
            public Sirketler Company { get; set; }
            public Erp_EntitiyEntities ErpSistem { get; set; }
            public Erp_EntitiyEntities Erp { get; set; }
            /// <summary>
            /// The empty default stays on success, because only SetAuthFailure assigns a code.
            /// </summary>
            public string StatusCode { get; set; } = string.Empty;
        }

        public class ValidatedJwt
        {
            public int KullaniciId { get; set; }
            public string SirketKodu { get; set; }
        }
    }
}
