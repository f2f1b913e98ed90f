/*
 * Login credentials, where SirketNo defaults to an empty string, not null.
 */
namespace RenraLix.Utilities
{
    public class LoginModel
    {
        public string Email { get; set; }
        public string Parola { get; set; }
        public string SirketNo { get; set; } = ""; // opsiyonel
    }
}
