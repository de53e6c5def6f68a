/*
 * Wraps the conference-manager REST API for the add-in. The constructor picks a base URL once.
 * GetRestClient then builds RestSharp clients against "<base>/api" that share this instance's
 * cookie container. Those clients log in, look up the user's space id and name, and fetch the
 * email template. Login with IsLogin set saves the URL, user name, optional encrypted password and
 * revision through VCJsonConfig. It also sets Globals.LoginStatus and Globals.CoSpaceId, which
 * GetUriDetails reads later. In identity-server mode, requests carry a bearer token decrypted from
 * the stored login result. Separate clients with no "/api", cookies or NTLM fetch the plugin
 * manifest, probe the server and download new plugin versions into a temp folder.
 */
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using VideoConferenceAddin.Models;
using VideoConferenceAddin.VCEntites;
using VideoConferencePlugin.Models;
using VideoConferencePlugin.Presentation;

namespace VideoConferenceAddin.BusinessLogic
{
    /// <summary>
    /// State is per instance: the base URL and the cookie jar. Cookies gathered by one APIManager
    /// are not seen by another. GetUriDetails creates a new Globals.APIManagerObj when it logs in
    /// again, and that object starts with an empty jar.
    /// </summary>
    internal class APIManager
    { 
        #region Members
        /// <summary>
        /// Compared as a number with the login response's status code in Login.
        /// </summary>
        private const int PermanentRedirectStatus = 308;
        private VCJsonConfig JsonConfigObj = new VCJsonConfig();
        /// <summary>
        /// Attached to every client GetRestClient returns, so cookies set by the login response go
        /// with later API calls made through this same instance.
        /// </summary>
        System.Net.CookieContainer CookieJar = new CookieContainer();
        private string BaseURL = "";
        #endregion Members
        #region Constructor
        /// <summary>
        /// Base URL precedence: identity-server mode takes ConferenceManagerUri untouched. Windows
        /// authentication takes Globals.URL. Otherwise the order is the text-box URL, then the URL
        /// in the stored user config, then Globals.URL. In the last three cases CheckURL strips one
        /// trailing slash. Any exception is logged and leaves BaseURL as it was.
        /// </summary>
        public APIManager()
        {
            try
            {
                // Read before the mode checks, but only used in the last fallback. If it is null
                // and the text box is empty, local.URL throws and the catch below logs it.
                VCLoginEntites local =JsonConfigObj.GetUserConfig();
                if (Globals.LoggedInMode == Authenticationtype.IdentityServer)
                {
                    BaseURL = Globals.SystemConfigObj.ConferenceManagerUri;
                }
                else
                {
                    if (IsUseWindowsAuthentication())
                    {
                        BaseURL = CheckURL(Globals.URL.Trim());
                    }
                    else
                    {
                        // A non-empty text-box URL wins over the stored one; text that is empty
                        // after trimming falls through to the stored URL.
                        if (!string.IsNullOrEmpty(CheckURL(Globals.TextboxURL.Trim())))
                            BaseURL = CheckURL(Globals.TextboxURL.Trim());
                        else
                        {
                            if (!string.IsNullOrEmpty(CheckURL(local.URL.Trim())))
                            {
                                BaseURL = CheckURL(local.URL.Trim());
                            }
                            else
                                BaseURL = CheckURL(Globals.URL.Trim());
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in APIManager : in APIManager " + ex.Message);
            }
        }
        #endregion Constructor

        #region Methods
        /// <summary>
        /// Posts the credentials to authenticate/login. Globals.LoginStatus becomes true only on a
        /// 200 that did not end on the invalid-login page. Every failure path throws an exception
        /// with a message, which the final catch logs and swallows. Callers must therefore read
        /// Globals.LoginStatus rather than expect an exception. With IsLogin true it also looks up
        /// the space id and saves the user config before reporting success.
        /// </summary>
        public void Login(string username, string password, bool IsLogin = false)
        {
            // Reset first so an earlier successful login does not survive a failed attempt.
            Globals.LoginStatus = false;
            EnDecrypt encryptObj = new EnDecrypt();
            VCJsonConfig jsonObj = new VCJsonConfig();
            try
            {
                var body = new LoginViewModel() { Username = username, Password = password };
                var client = GetRestClient();

                var request = new RestRequest("authenticate/login", Method.POST);
                request.RequestFormat = DataFormat.Json;
                request.AddBody(body);

                var response = client.Execute<TokenViewModel>(request);

                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    // GetRestClient follows redirects, so a rejected login can still finish with
                    // 200 on the server's login page. Only the final ResponseUri tells the two
                    // apart.
                    if (response.ResponseUri.PathAndQuery == "/login.html?invalid=true")
                    {
                        throw new Exception("Invalid login credentials");
                    }
                    else
                    {
                        if (IsLogin)
                        {
                            var config = new ConfigManager();
                            string revisionnumber = "";
                            string url = "";
                            // Revision and URL come from ConfigManager before saving. An existing
                            // file keeps its revision, or takes the system config's revision when
                            // there is no file. GetCoSpaceId on the next line runs through this
                            // instance, so it uses the cookies the login just received.
                            revisionnumber = config.GetLoginRevisionNumber();
                            url = config.GetLoginsURL();
                            //get Cospaceid
                            Globals.CoSpaceId = GetCoSpaceId();
                            // With a system config present, the mode switches to Legacy and the
                            // password is stored encrypted only when SavePassword is set. Without
                            // a system config, the encrypted password is always stored and the
                            // mode is left unchanged.
                            if (Globals.SystemConfigObj != null)
                            {
                                Globals.LoggedInMode = Authenticationtype.Legacy;
                                if (Globals.SystemConfigObj.SavePassword)
                                {
                                    jsonObj.SaveUserConfig(new VCLoginEntites()
                                    {
                                        URL = url,
                                        UserName = username,
                                        Password = encryptObj.Encrypt(password),
                                        Revision = revisionnumber
                                    });
                                    Debug.DebugMessage(3, "Save pasword is true.");

                                }
                                else
                                {
                                    jsonObj.SaveUserConfig(new VCLoginEntites()
                                    {
                                        URL = url,
                                        UserName = username,
                                        Revision = revisionnumber
                                    });
                                    Debug.DebugMessage(3, "Save pasword is false.");
                                }
                            }
                            else
                            {
                                jsonObj.SaveUserConfig(new VCLoginEntites()
                                {
                                    URL = url,
                                    UserName = username,
                                    Password = encryptObj.Encrypt(password),
                                    Revision = revisionnumber
                                });
                            }

                        }
                        Globals.LoginStatus = true;
                    }
                }
                else
                {
                    // For 404 the message is the response body if there is one, otherwise the
                    // status description.
                    if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                    {
                        Debug.DebugMessage(2, "Error in Login HttpStatusCode == NotFound (APIManager)");

                        if (string.IsNullOrEmpty(response.Content))
                        {
                            throw new Exception(response.StatusDescription);
                        }

                        throw new Exception(response.Content);
                    }

                    if (response != null && (int)response.StatusCode == PermanentRedirectStatus)
                    {
                        if (response.Headers.Any(t => t.Name == "Location"))
                        {
                            var location = response.Headers.FirstOrDefault(t => t.Name == "Location").Value.ToString();
                            string replacewith = response.ResponseUri.LocalPath;
                            string erorr = "Please use " + location.Replace(replacewith, "") + " url";
                            throw new Exception(erorr);
                        }
                    }
                    else if (response.StatusCode == HttpStatusCode.GatewayTimeout)
                    {
                        if (!string.IsNullOrEmpty(response?.StatusDescription))
                        {
                            throw new Exception(response.StatusDescription);
                        }
                        else
                        {
                            throw new Exception("Incorrect credentials supplied");
                        }
                    }
                    else if (response.StatusCode == 0)
                    {
                        Globals.LoginStatus = false;
                        throw new Exception("Timeout connecting to server");
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(response?.ErrorMessage))
                        {
                            throw new Exception(response.ErrorMessage);
                        }
                        else
                        {
                            throw new Exception("Incorrect credentials supplied");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Every thrown message ends here, logged only; LoginStatus is forced false again.
                Debug.DebugMessage(2, "Error in Login : in APIManager " + ex.Message);
                Globals.LoginStatus = false;
            }
        }


        /// <summary>
        /// Requests users/me, or users/me/&lt;token&gt; with a bearer header when a token is given.
        /// It reads the body as a list and returns the first entry's DefaultUriReservationId. "-1"
        /// stands for every failure: null response, transport error, null data, empty reservation
        /// id or any exception. Callers compare against "-1".
        /// </summary>
        public string GetCoSpaceId(string accessToken = null)
        {
            try
            {
                UserSettingsViewModel userSettingsObj = new UserSettingsViewModel();
                var client = GetRestClient();
                RestRequest request = null;
                if(string.IsNullOrEmpty(accessToken))
                {
                     request = new RestRequest("users/me", Method.GET);
                }
                else
                {
                    request = new RestRequest("users/me/"+ accessToken, Method.GET);
                    request.AddParameter("Authorization", string.Format("Bearer " + accessToken), ParameterType.HttpHeader);
                }
                
                var response = client.Execute<List<UserSettingsViewModel>>(request);
                if (response != null)
                {
                    if (!RestSharpErrorsFound(response))
                    {
                        // An empty list makes the indexer throw; the catch below turns that into
                        // "-1" as well.
                        userSettingsObj = response.Data?[0];
                        if (userSettingsObj != null)
                        {
                            Debug.DebugMessage(3, "CoSpace Id - " + userSettingsObj.DefaultUriReservationId);
                            if (string.IsNullOrEmpty(userSettingsObj.DefaultUriReservationId))
                            {
                                return "-1";
                            }
                            return userSettingsObj.DefaultUriReservationId;
                        }
                        else
                        {
                            Debug.DebugMessage(3, "user settings data is null");
                            return "-1";
                        }
                    }
                    else
                    {
                        Debug.DebugMessage(3, "RestSharpErrorsFound found in get CoSpaceId");
                        return "-1";
                    }
                }
                else
                {
                    Debug.DebugMessage(3, "user settings Object is null");
                    return "-1";
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in GetConfiguration : in APIManager " + ex.Message);
                return "-1";
            }
        }

        /// <summary>
        /// Only ResponseStatus.Error counts, so an HTTP error such as 401 with a completed response
        /// returns false. When an error message or exception is present it throws rather than
        /// returning true. True comes back only for an error with neither.
        /// </summary>
        private bool RestSharpErrorsFound(IRestResponse response)
        {
            if (response.ResponseStatus == ResponseStatus.Error)
            {
                if (!string.IsNullOrEmpty(response.ErrorMessage) || response.ErrorException != null)
                {
                    var errorDetails = "";
                    // Walks the inner-exception chain so the thrown message carries every nested
                    // exception, one per line.
                    for (Exception ex = response.ErrorException; ex != null; ex = ex.InnerException)
                    {
                        errorDetails += ex.ToString();
                        errorDetails += Environment.NewLine;
                    }

                    throw new Exception("Error found in restResponse: "
                        + response.ErrorMessage + Environment.NewLine
                        + "Exception: " + errorDetails + "Stack Trace:" + response.ErrorException.StackTrace);
                }
                return true;
            }
            return false;
        }
        public RestClient GetRestClient()
        {
            var tempbaseurl = FormatBaseUrl();
            Debug.DebugMessage(3, "GetRestClient baseurl " + tempbaseurl);
            RestClient client = new RestClient(tempbaseurl + "/api");
            if (Globals.SystemConfigObj != null)
                if (Globals.SystemConfigObj.UseWindowsAuthentication)
                    client.Authenticator = new NtlmAuthenticator();
            client.CookieContainer = CookieJar;
            client.FollowRedirects = true;
            return client;
        }
        /// <summary>
        /// False when there is no system config; otherwise mirrors UseWindowsAuthentication.
        /// </summary>
        private bool IsUseWindowsAuthentication()
        {
            bool useWindowsAuthentication = false;
            try
            {
                if (Globals.SystemConfigObj != null)
                {
                    if (Globals.SystemConfigObj.UseWindowsAuthentication)
                        useWindowsAuthentication = true;
                    else
                        useWindowsAuthentication = false;

                }
                else
                {
                    useWindowsAuthentication = false;
                }

            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in IsUseWindowsAuthentication in AddinModule " + ex.Message);
            }
            return useWindowsAuthentication;
        }
        /// <summary>
        /// Removes exactly one trailing slash, so "host//" becomes "host/". A null url throws
        /// inside, is caught, and null is returned.
        /// </summary>
        private string CheckURL(string url)
        {
            string strNewUrl = url;
            try
            {
                if (url.EndsWith("/"))
                {
                    strNewUrl = url.Remove(url.Length - 1);
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in CheckURL : in APIManager " + ex.Message);
            }
            return strNewUrl;
        }
        /// <summary>
        /// Fetches the email template for the current space as raw content. On 401 it logs in again
        /// and calls itself on the replacement Globals.APIManagerObj. If that login did not
        /// succeed, it deletes the stored user info and returns "Error". Any other status throws.
        /// Every exception is rethrown carrying only its message, so the caller loses the original
        /// type and stack.
        /// </summary>
        public string GetUriDetails()
        {
            try
            {
                string cospaceId = null;
                // "-1" means no known space; null then concatenates as empty, giving
                // "urireservations/emailtemplate/".
                if (Globals.CoSpaceId != "-1")
                    cospaceId = Globals.CoSpaceId;

                var client = GetRestClient();
                RestRequest request = new RestRequest("urireservations/emailtemplate/" + cospaceId, Method.GET);
                request.AddHeader("Accept", "text/html,application/xhtml+xml,application/xml;q=0.9,image/webp,image/apng,*/*;q=0.8");
                if (Globals.LoggedInMode == Authenticationtype.IdentityServer)
                {
                    string accessToken = GetAccessToken();
                    request.AddParameter("Authorization", string.Format("Bearer " + accessToken), ParameterType.HttpHeader);

                }
                var response = client.Execute(request);

                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    return response.Content;
                }
                else if (response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    VCLoginEntites userFile = JsonConfigObj.GetUserConfig();
                    if (Globals.LoggedInMode == Authenticationtype.Legacy)
                    {
                        var encrypt = new EnDecrypt();
                        var pass = encrypt.Decrypt(userFile.Password?.Trim());
                        // The replacement manager rereads the base URL and starts with an empty
                        // cookie jar. The retry below runs on it, not on this instance.
                        Globals.APIManagerObj = new APIManager();
                        Globals.APIManagerObj.Login(userFile.UserName, pass, false);
                    }
                    else
                    {
                        if (userFile.LoginResult != null)
                        {
                            // Only the stored-login-result flag passed to Configuration differs
                            // between the two branches; the form object itself is not used here.
                            Configuration configForm = new Configuration(true);
                        }
                        else
                        {
                            Configuration configForm = new Configuration(false);
                        }
                    }
                    // Decides between retrying and giving up. In legacy mode it reflects the login
                    // just attempted. In identity-server mode it reflects whatever set it last.
                    if (Globals.LoginStatus)
                    {
                        return Globals.APIManagerObj.GetUriDetails();
                    }
                    else
                    {
                        VCJsonConfig JsonConfigObj = new VCJsonConfig();
                        JsonConfigObj.DeleteUserInfo();
                        return "Error";
                    }
                }
                else
                {
                    throw new Exception("urireservations / emailtemplate / " + cospaceId + " api request failed");
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in GetUriDetails : in APIManager " + ex.Message);
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Always sends a bearer header. With no stored token, string.Format turns "Bearer " + null
        /// into "Bearer " with nothing after it. Returns the name parsed from the JSON body on 200,
        /// and null on any other status or any exception.
        /// </summary>
        public string GetCoSpaceName(string cospaceId)
        {
            try
            {
                var client = GetRestClient();
                RestRequest request = new RestRequest("urireservations/" + cospaceId, Method.GET);
                string accessToken = GetAccessToken();
                request.AddParameter("Authorization", string.Format("Bearer " + accessToken), ParameterType.HttpHeader);
                var response = client.Execute(request);

                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    CoSpaceData uriObj = JsonConvert.DeserializeObject<CoSpaceData>(response.Content);
                    return uriObj.name;
                }
                return null;
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in GetCoSpaceName : in APIManager " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Reads the user config file on every call, decrypts its LoginResult and parses it as JSON
        /// to take AccessToken. Tokens saved by UpdateAccessToken are therefore picked up by the
        /// next request. Returns null when there is no config, no login result, or any step throws.
        /// </summary>
        private string GetAccessToken()
        {
            string accessToken = null;
            try
            {
                VCJsonConfig configObj = new VCJsonConfig();
                VCLoginEntites vcloginEntites = configObj.GetUserConfig();
                if (vcloginEntites != null)
                {

                    EnDecrypt encryption = new EnDecrypt();
                    if (vcloginEntites.LoginResult != null)
                    {

                        string decryptLoginResult = encryption.Decrypt(vcloginEntites.LoginResult);
                        if (decryptLoginResult != null)
                        {

                            LoginResult loginResObj = JsonConvert.DeserializeObject<LoginResult>(decryptLoginResult);
                            if (loginResObj != null)
                            {
                                accessToken = loginResObj.AccessToken;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

                Debug.DebugMessage(2, "Error in GetAccessToken(ApiManager) " + ex.Message);
            }
            return accessToken;
        }
        /// <summary>
        /// Writes the new tokens into the caller's LoginResult object, then serializes, encrypts
        /// and stores it in loginFile, which is also modified and then saved whole. The expiration
        /// is stored with DateTime.ToString, so its text follows the current culture.
        /// </summary>
        public void UpdateAccessToken(string accessToken,DateTime AccessTokenExpiration, string refreshToken,string identityToken, VCLoginEntites loginFile, LoginResult loginResult)
        {
            try
            {
                VCJsonConfig configObj = new VCJsonConfig();
                EnDecrypt encryption = new EnDecrypt();
                loginResult.AccessToken = accessToken;
                loginResult.AccessTokenExpiration = AccessTokenExpiration.ToString();
                loginResult.RefreshToken = refreshToken;
                loginResult.IdentityToken = identityToken;
                var loginResString = JsonConvert.SerializeObject(loginResult);
                string encryptLoginResult = encryption.Encrypt(loginResString);
                loginFile.LoginResult = encryptLoginResult;
                configObj.SaveUserConfig(loginFile);
            }

            catch (Exception ex)
            {

                Debug.DebugMessage(2, "Error in UpdateAccessToken : in APIManager " + ex.Message);
            }
        }
        public bool DownloadManifestFile()
        {
            try
            {
                // The client has no "/api" suffix, cookie jar or NTLM, so the manifest is fetched
                // without the session.
                var client = new RestClient(FormatBaseUrl());
             
                RestRequest request = new RestRequest("/outlook/outlook-plugin-manifest.json", Method.GET);

                var response = client.Execute(request);

                // Globals.Manifest is assigned only after deserialization succeeds; any failure
                // returns false and leaves the previous manifest in place.
                if (response != null && response.StatusCode == HttpStatusCode.OK)
                {
                    Globals.Manifest = JsonConvert.DeserializeObject<ManifestModel>(response.Content);
                    Debug.DebugMessage(3, "Manifest " + response.Content);
                    return true;
                }

            }
            catch (Exception ex)
            {

                Debug.DebugMessage(2, "Error in DownloadManifestFile in Globals " + ex.Message);
            }
            return false;

        }

        /// <summary>
        /// Downloads fileLocation as raw bytes into a VQPlugin folder under the temp root, after
        /// deleting the files already there. The file is named after the last URL segment. Returns
        /// its path, or null when nothing was written or anything throws. FinishProgress runs on
        /// both normal exits but not when an exception is caught.
        /// </summary>
        public async Task<string> DowloadNewVersionFile(string fileLocation, DownloadProgress downloadform)
        {
            try
            {
                downloadform.TimerStart();
                var client = new RestClient(fileLocation);
                var request = new RestRequest("", Method.GET);
                request.AddHeader("Accept", "application/octet-stream");

                // Unix has no C: drive; the system's temp folder stands in for C:\Temp there.
                string root = Environment.OSVersion.Platform == PlatformID.Unix ? Path.GetTempPath().TrimEnd('/') : @"C:\Temp";
                string subdir = root + @"\VQPlugin";
                // If directory does not exist, create it. 

                if (!Directory.Exists(root))
                {
                    Directory.CreateDirectory(root);
                }
                if (!Directory.Exists(subdir))
                {
                    Directory.CreateDirectory(subdir);
                }
                else
                {
                    // Emptying the folder first means a file at tempPath can only be the one
                    // written by this call, which the File.Exists check below relies on.
                    DirectoryInfo di = new DirectoryInfo(subdir);
                    foreach (FileInfo file in di.GetFiles())
                    {
                        file.Delete();
                    }
                }

                // For example, ".../downloads/setup.msi" gives "setup.msi".
                var filename = fileLocation.Split('/').Last();
                string tempPath = subdir + @"\" + filename;

                // The whole body is buffered in memory as RawBytes before being written.
                var downloadDataResponse = await client.ExecuteTaskAsync(request);

                if (downloadDataResponse.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    File.WriteAllBytes(tempPath, downloadDataResponse.RawBytes);
                }
                // A non-200 response writes nothing, so this falls to the null return.
                if (File.Exists(tempPath))
                {
                    downloadform.FinishProgress();
                    return tempPath;
                }
                else
                {
                    downloadform.FinishProgress();
                    return null;
                }
            }
            
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in DowloadNewVersion in AddinModule " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Probes "/api/clients/config?id=cm" at the formatted base URL without cookies or NTLM.
        /// Returns true only for 200. The closing log line is written only on the false paths.
        /// </summary>
        public bool CheckEndpointExists()
        {
            try
            {
                Debug.DebugMessage(3, "CheckEndpointExists() starts ");
                var client = new RestClient(FormatBaseUrl());

                RestRequest request = new RestRequest("/api/clients/config?id=cm", Method.GET);

                var response = client.Execute(request);

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in CheckEndpointExists in Globals " + ex.Message);
            }
            Debug.DebugMessage(3, "CheckEndpointExists() ends ");

            return false;

        }

        private string FormatBaseUrl()
        {
            string link = BaseURL;
            if (!link.ToLower().StartsWith("https"))
            {
                // A plain http scheme gives way to https rather than getting a second scheme.
                if (link.ToLower().StartsWith("http://"))
                    link = link.Substring(7);
                link = "https://" + link;
            }
            return link;
        }
        #endregion Methods
    }
}
