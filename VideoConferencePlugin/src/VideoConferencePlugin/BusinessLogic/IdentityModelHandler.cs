/*
 * Wraps an OpenID Connect client so the stored sign-in can be checked, the user's co-space claim
 * read, access tokens refreshed and the identity authority probed. The stored login is the
 * LoginResult field of the VCJsonConfig user config, which holds encrypted JSON. GetLoginResults
 * decrypts and parses it, and GetAndSetAccessTokenAsync serializes, encrypts and writes it back.
 * The login check and the refresh report through the two public string fields and Globals, so
 * callers read those after awaiting. Only CheckforNetworkIssue returns its outcome. Every method
 * catches and logs its own exceptions.
 */
using System;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Threading.Tasks;
using VideoConferenceAddin.BusinessLogic;
using VideoConferenceAddin.VCEntites;
using VideoConferencePlugin.Models;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Results;
using Newtonsoft.Json;
using LoginResult = VideoConferencePlugin.Models.LoginResult;

namespace VideoConferencePlugin.BusinessLogic
{
    class IdentityModelHandler
    {
        /// <summary>
        /// Stays "" until GetUserInfoAndSaveInLogin runs. It then holds "success", the error text
        /// of the user info response, or "Connection Issue" when an exception was thrown.
        /// </summary>
        public string ResultForRetrieveUserData = "";
        /// <summary>
        /// Set to "success" when a refresh returns an access token and to "error" when it returns
        /// none. It is left unchanged if the refresh throws.
        /// </summary>
        public string ResultForAccessTokenUpdate = "";
        private OidcClient CreateOidcClient(string redirectUri)
        {
            // Stays null if building the options or the client throws. A caller then fails on its
            // first call on the client and lands in its own catch.
            OidcClient client = null;
            try
            {
                var options = new OidcClientOptions
                {
                    Authority = Globals.SystemConfigObj.IdentityAuthorityUri,
                    ClientId = "outlook-plugin",
                    Scope = "openid profile api offline_access",
                    ResponseMode = OidcClientOptions.AuthorizeResponseMode.FormPost,
                    RedirectUri = redirectUri,
                    PostLogoutRedirectUri = "com.renreto.cm3://auth/logout",
                };

                // This sets TLS 1.2 process-wide for ServicePointManager before the client makes
                // any request.
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                client = new OidcClient(options);
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in CreateOidcClient : in IdentityModelHandler " + ex.Message);
            }
            return client;
        }

        /// <summary>
        /// Does nothing unless there is both a user config and a stored login that decrypts to
        /// text. The stored access token is used as it is, with no refresh first.
        /// </summary>
        public async Task CheckConnectionAndSaveCoSpaceIdForSSO()
        {

            try
            {
                // GetLoginResults loads the user config on its own, so the config is read twice
                // here.
                var loginResultObj = GetLoginResults();
                var jsonConfigObj = new VCJsonConfig();
                var loginFile = jsonConfigObj.GetUserConfig();

                if (loginFile != null)
                {
                    if (loginResultObj != null)
                    {
                        var client = CreateOidcClient(loginFile.RedirectUri);
                        await GetUserInfoAndSaveInLogin(client, loginResultObj.AccessToken, loginFile);
                    }
                }

            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in CheckConnectionToSystem():IdentityModelHandler" + ex.Message);
            }
        }

        /// <summary>
        /// Returns null when there is no user config, when decryption gives an empty or null
        /// string, or when any step throws.
        /// </summary>
        private LoginResult GetLoginResults()
        {
            LoginResult loginResultObj = null;
            try
            {
                var jsonConfigObj = new VCJsonConfig();
                var loginFile = jsonConfigObj.GetUserConfig();
                if (loginFile != null)
                {
                    var enDecrypt = new EnDecrypt();
                    var decryptedString = enDecrypt.Decrypt(loginFile.LoginResult);
                    if (!string.IsNullOrEmpty(decryptedString))
                    {
                        loginResultObj = JsonConvert.DeserializeObject<LoginResult>(decryptedString);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in GetLoginResults():IdentityModelHandler" + ex.Message);
            }
            return loginResultObj;
        }

        private async Task GetUserInfoAndSaveInLogin(OidcClient client, string accessToken, VCLoginEntites loginFile)
        {
            try
            {
                    var userDet = await client.GetUserInfoAsync(accessToken);

                    // An expired or rejected token sets IsError. Its Error text goes to
                    // ResultForRetrieveUserData, and Globals stays unchanged.
                    if (!userDet.IsError)
                    {
                        var claimObj = userDet.Claims.Where(x => x.Type == "default_uri_reservation_id").FirstOrDefault();
                        // Without the claim the user has no co-space, which is "-1" as in GetCoSpaceId.
                        string coSpaceId = claimObj != null ? claimObj.Value : "-1";
                        Globals.CoSpaceId = coSpaceId;
                        var jsonConfigObj = new VCJsonConfig();
                        // Writes back the same config object it was given, which this method does
                        // not modify.
                        jsonConfigObj.SaveUserConfig(loginFile);
                        ResultForRetrieveUserData = "success";
                        // LoginStatus is set only on this success path. Errors never reset it to
                        // false.
                        Globals.LoginStatus = true;

                    }
                    else
                    {
                        ResultForRetrieveUserData = userDet.Error;
                    }
                
            }
            catch (Exception ex)
            {
                ResultForRetrieveUserData = "Connection Issue";
                Debug.DebugMessage(2, "Error in CheckConnectionToSystem():IdentityModelHandler" + ex.Message);
            }
        }

        /// <summary>
        /// This method is used to get new AccessToken using existing Access Refresh token and update it in the local user config
        /// </summary>
        /// <param name="redirectUri"></param>
        /// <param name="refreshToken"></param>
        /// <param name="loginFile"></param>
        /// <param name="loginResult"></param>
        /// <returns></returns>
        public async Task GetAndSetAccessTokenAsync(string redirectUri, string refreshToken, VCLoginEntites loginFile, LoginResult loginResult)
        {
            try
            {
                string accessToken = "";
                var client = CreateOidcClient(redirectUri);
                // Throws inside the try if client is null, which leaves ResultForAccessTokenUpdate
                // unchanged.
                var token = await client.RefreshTokenAsync(refreshToken, null);

                // Only the access token is checked. The refresh and identity tokens are copied as
                // returned, even if they are null.
                if (token.AccessToken != null)
                {
                    accessToken = token.AccessToken;
                    // The caller's loginResult object is changed in place, so the caller sees the
                    // new tokens afterwards.
                    loginResult.AccessToken = accessToken;
                    // The expiration is kept as text, formatted by ToString in the current
                    // culture.
                    loginResult.AccessTokenExpiration = token.AccessTokenExpiration.ToString();
                    loginResult.RefreshToken = token.RefreshToken;
                    loginResult.IdentityToken = token.IdentityToken;
                    // Serialize, then encrypt, then store in loginFile, then save. This keeps the
                    // on-disk field in the same encrypted JSON form that GetLoginResults expects.
                    string loginResultSerialized = JsonConvert.SerializeObject(loginResult);
                    EnDecrypt enDecrypt = new EnDecrypt();
                    string encryptedLoginResult = enDecrypt.Encrypt(loginResultSerialized);
                    loginFile.LoginResult = encryptedLoginResult;
                    var jsonConfigObj = new VCJsonConfig();
                    jsonConfigObj.SaveUserConfig(loginFile);
                    ResultForAccessTokenUpdate = "success";
                    Debug.DebugMessage(3, "Obtained a new Access token using existing refersh token ");
                }
                else
                {
                    ResultForAccessTokenUpdate = "error";
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in GetAccessToken : in IdentityModelHandler " + ex.Message);
            }
        }

        /// <summary>
        /// This method is used to check if there is network issue in the user network
        /// </summary>
        /// <returns></returns>
        public async Task<bool> CheckforNetworkIssue()
        {
            bool isNetworkIssue;
            try
            {

                // Builds its own client with a fixed localhost callback rather than the redirect
                // URI from the user config.
                var options = new OidcClientOptions()
                {
                    Authority = Globals.SystemConfigObj.IdentityAuthorityUri,
                    ClientId = "outlook-plugin",
                    Scope = "openid profile api offline_access",
                    ResponseMode = OidcClientOptions.AuthorizeResponseMode.FormPost,
                    RedirectUri = "http://localhost:65010/callback/",
                    PostLogoutRedirectUri = "com.renreto.cm3://auth/logout",
                };
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                var client = new OidcClient(options);
                // Any exception from building the client or preparing the login, whatever its
                // cause, makes the result true. The prepared login state is discarded.
                await client.PrepareLoginAsync(null);
                isNetworkIssue = false;

            }
            catch (Exception ex)
            {
                isNetworkIssue = true;
                Debug.DebugMessage(2, "Error in CheckforNetworkIssue : in IdentityModelHandler " + ex.Message);
            }
            return isNetworkIssue;

        }

    }
}
