/*
 * Token set kept in the encrypted login record, read and written as JSON, with its expiration held
 * as text.
 */
namespace VideoConferencePlugin.Models
{
    class LoginResult
    {
        public virtual string AccessToken { get; set; }
        public virtual string IdentityToken { get; set; }
        public virtual string RefreshToken { get; set; }
        public virtual string AccessTokenExpiration { get; set; }
        public virtual string AuthenticationTime { get; set; }
        public virtual string Error { get; set; }
    }
}
