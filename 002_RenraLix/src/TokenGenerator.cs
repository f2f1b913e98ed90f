using System;
using System.Collections.Generic;
using System.Configuration;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using RenraLix.Utilities;

namespace RenraLix
{
    /// <summary>
    /// Builds signed JWTs for a company code and an optional user id. The issuer and audience are
    /// compile-time constants and the key is Web.config's JwtSigningKey setting, so every token this
    /// class issues shares them.
    /// </summary>
    public class TokenGenerator
    {
        public const string Issuer = "http://localhost";
        public const string Audience = "http://localhost";
        public static readonly string SigningKey = ConfigurationManager.AppSettings["JwtSigningKey"];

        /// <summary>
        /// A null company code still yields a token, with an empty SIRKETKODU claim.
        /// </summary>
        public string CreateToken(string sirketkodu, int? kullaniciId = null, DateTime? expires = null)
        {
            var securityKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(SigningKey));
            var signingCredentials = new SigningCredentials(securityKey,
                SecurityAlgorithms.HmacSha256);
            // Claims oluştur
            var claims = new List<Claim>
{
    new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier", Guid.NewGuid().ToString()),
    new Claim("SIRKETKODU", sirketkodu ?? string.Empty)
};

            // The user id claim is left out entirely when no id is given, so readers must treat it
            // as optional.
            if (kullaniciId.HasValue)
                claims.Add(new Claim("KullaniciId", kullaniciId.Value.ToString()));

            // Geçerlilik tarihi
            if (expires == null)
            {
                // Son kullanıcı tokenları 1 ay geçerli
                expires = DateTime.UtcNow.AddMonths(1);
            }
            else if (expires.Value.Kind != DateTimeKind.Utc)
            {
                // Gönderilen tarih UTC değilse UTC’ye çevir
                expires = expires.Value.ToUniversalTime();
            }

            // Validity starts now, and the expiry is always UTC at this point.
            var token = new JwtSecurityToken(
                issuer: Issuer,
                audience: Audience,
                claims: claims,
                notBefore: DateTime.UtcNow,
                expires: expires,
                signingCredentials: signingCredentials
            );

            var tokenHandler = new JwtSecurityTokenHandler();
            return tokenHandler.WriteToken(token);
        }
    }
}
