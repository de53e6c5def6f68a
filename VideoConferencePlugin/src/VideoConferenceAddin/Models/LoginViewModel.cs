namespace VideoConferenceAddin.Models
{
    /// <summary>
    /// Body of POST authenticate/login.
    /// </summary>
    public class LoginViewModel
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// Response of POST authenticate/login; the session itself comes back as a cookie.
    /// </summary>
    public class TokenViewModel
    {
    }
}
