/*
 * Shapes of the saved sign-in record. LoginDetails.LoginResult holds the encrypted Base64 of a
 * serialized LoginResult, not the object itself.
 */
namespace VQCallbackHandler.Models
{
    public class LoginDetails
    {
        public string URL { get; set; }
        public string UserName { get; set; }       
        public string Password { get; set; }
        public string Revision { get; set; }
        public string CoSpaceId { get; set; }
        public string RedirectUri { get; set; }
        public string LoginResult { get; set; }       
    }

    public class LoginResult
    {
        public virtual string AccessToken { get; set; }
        public virtual string IdentityToken { get; set; }
        public virtual string RefreshToken { get; set; }
        /// <summary>
        /// Times are kept as the ToString text made when the record is built.
        /// </summary>
        public virtual string AccessTokenExpiration { get; set; }
        public virtual string AuthenticationTime { get; set; }
        public virtual string Error { get; set; }
    }
}
