/*
 * Runs one browser sign-in against the identity authority given on the command line, then stores
 * the outcome for another program to read. The constructor starts tracing and then
 * CreateOidClient, which picks a free localhost port, builds the OidcClient and its
 * AuthorizeState, opens the browser and waits for the redirect. ListnerCallback answers each
 * request on that port. Once a request carries a query string, GetRefreshTokenAsync exchanges it
 * for tokens using the shared Client and State, so PrepareLoginAsync must finish first. Each
 * outcome, success or failure, is encrypted, written through Config, and ends the process.
 */
using IdentityModel.OidcClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using VQCallbackHandler.Models;
using LoginResult = VQCallbackHandler.Models.LoginResult;

namespace VQCallbackHandler
{
    internal class AppContext : ApplicationContext
    {
        public string ClientId { get { return "outlook-plugin"; } }
        public string Scopes { get { return "openid profile api offline_access"; } }
        public string PostLogoutRedirectUri { get { return "com.renreto.cm3://auth/logout"; } }
        public OidcClientOptions.AuthorizeResponseMode ResponseMode = OidcClientOptions.AuthorizeResponseMode.Redirect;
        public string RedirectUri = "";
        /// <summary>
        /// Counts listener restarts after served requests. ListnerCallback listens again while this
        /// is 2 or less, so at most four requests are answered.
        /// </summary>
        public int CountListeningTimes = 0;
        /// <summary>
        /// Client and State are set in CreateOidClient and read in GetRefreshTokenAsync.
        /// ProcessResponseAsync checks the response against the values PrepareLoginAsync put in
        /// State, so both must come from the same sign-in.
        /// </summary>
        OidcClient Client = null;
        AuthorizeState State = null;
        string authorityUri = "";
        public AppContext(string identityAuthorityUri)
        {
            Debug.InitialiseTrace();
            authorityUri = identityAuthorityUri;
            CreateOidClient();
        }

        /// <summary>
        /// Async void, so the constructor returns at the first await that does not finish at once.
        /// Any exception is saved as a "Connection Issue" result and ends the process.
        /// </summary>
        private async void CreateOidClient()
        {
            try
            {
                Debug.DebugMessage(3, "IdentityAuthorityUri - " + authorityUri);
                // Set the security protocol . otherwise fail in some environments
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // Tried in order. While one instance listens on a port, another instance's probe
                // of that port throws and it moves to the next one.
                List<int> portsCanUse = new List<int> { 65010, 65011, 65012, 65013, 65014, 65015, 65016, 65017, 65018, 65019 };
                HttpListener listener = null;

                int portInUse = 0;
                // The first port that a listener can start on is chosen; one that another program
                // holds throws, and the next is tried.
                foreach (int port in portsCanUse)
                {
                    try
                    {
                        // Starting and closing a listener only shows the port was free at that
                        // moment. The port is released here and taken again further down, after
                        // PrepareLoginAsync.
                        listener = new HttpListener();
                        listener.Prefixes.Add("http://localhost:" + port.ToString() + "/callback/");
                        listener.Start();
                        listener.Close();
                        portInUse = port;
                        break;
                    }
                    catch (Exception httpListenerException)
                    {
                        Debug.DebugMessage(2, "Error in CreateOidClient when selecting open port:AppContext " + httpListenerException.Message);
                    }
                }
                // Zero when every listed port is taken.
                if (portInUse != 0)
                {
                    RedirectUri = "http://localhost:" + portInUse.ToString() + "/callback/";
                    OidcClientOptions options = new OidcClientOptions
                    {
                        Authority = authorityUri,
                        ClientId = this.ClientId,
                        Scope = this.Scopes,
                        ResponseMode = this.ResponseMode,
                        RedirectUri = RedirectUri,
                        PostLogoutRedirectUri = this.PostLogoutRedirectUri
                    };

                    Client = new OidcClient(options);

                    // PrepareLoginAsync builds the start URL and keeps the values it used in
                    // State. A failure here, such as an unreachable authority, lands in the catch
                    // below.
                    State = await Client.PrepareLoginAsync();
                    // The browser is opened before the listener starts, so a very fast redirect
                    // can reach a port that is not yet listening.
                    // Mono's shell execute never reaches the desktop's opener, so on Unix the URL
                    // goes to xdg-open directly.
                    if (Environment.OSVersion.Platform == PlatformID.Unix)
                        System.Diagnostics.Process.Start("xdg-open", State.StartUrl);
                    else
                        System.Diagnostics.Process.Start(State.StartUrl);

                    listener = new HttpListener();
                    listener.Prefixes.Add("http://localhost:" + portInUse.ToString() + "/callback/");
                    listener.Start();

                    // WaitOne blocks here until the first request arrives. ListnerCallback, not
                    // this method, handles that request.
                    IAsyncResult result = listener.BeginGetContext(new AsyncCallback(ListnerCallback), listener);
                    result.AsyncWaitHandle.WaitOne();
                }
                else
                {
                    Debug.DebugMessage(2, "All the ports are used ");
                    System.Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                // The error result has no tokens, only Error text. Success is marked by an empty
                // Error, so a reader can tell the two apart.
                LoginResult loginResultObj = new LoginResult();
                loginResultObj.Error = "Connection Issue";
                LoginDetails loginDetails = new LoginDetails();
                var loginResultJson = JsonConvert.SerializeObject(loginResultObj);
                loginDetails.LoginResult = EncryptClass.Encrypt(loginResultJson);
                Debug.DebugMessage(3, "Error in CreateOidClient :AppContext TEST" + ex.Message);
                SaveLoginDetailsFromCallBack(loginDetails);
                System.Environment.Exit(0);
            }
        }

        /// <summary>
        /// Handles one request per call and re-arms the same listener, blocking until the next
        /// request arrives. Trace: a first redirect with no '?' (count 0) gets the reload page and
        /// count becomes 1. The reloaded request, now with '?', gets the confirmation page and
        /// starts the token exchange.
        /// </summary>
        private void ListnerCallback(IAsyncResult result)
        {
            try
            {
                var listener = (HttpListener)result.AsyncState;
                var context = listener.EndGetContext(result);
                var request = context.Request;
                var response = context.Response;

                string responseString = "";
                string requestUrl = context.Request.Url.ToString();
                if (requestUrl.Contains('?'))
                {
                    responseString = "<html> <head><title>PELVENOR Conference Manager Login confirmation</title><link rel=\"stylesheet\" href=\"IdentityAuthorityUri/css/pure-min.css\"><link rel=\"stylesheet\" href=\"IdentityAuthorityUri/css/grids-responsive-min.css\"><link rel=\"stylesheet\" href=\"IdentityAuthorityUri/css/cm.css\"></head><body style=\"text-shadow:0 0 0em transparent,0px 0px 0px\"><img src=\"IdentityAuthorityUri/images/logo.png\" class=\"logo pure-img\">  <p style=\"text-align:center;font-size:120%;color:#22A5DE;text-shadow:0 0 0em transparent,0px 0px 0px\">Thank you for verifying your login credentials,<br></br>You are now logged in to the outlook plugin</p> </body></html> ";
                    // The stylesheet and logo links use a placeholder, which is replaced by the
                    // authority URI so they load from the identity server.
                    responseString = responseString.Replace("IdentityAuthorityUri", authorityUri);
                    // Replace swaps every '?', e.g. .../callback/?code=a&state=b becomes
                    // .../callback/#code=a&state=b. That string is what ProcessResponseAsync is
                    // given.
                    var url = requestUrl.Replace('?', '#');
                    // Not awaited: the page below is written while the exchange runs. The exchange
                    // ends the process when it finishes, which can cut short the listener's next
                    // wait.
                    GetRefreshTokenAsync(url);
                }
                else
                {
                    // Browsers never send a URL fragment to the server, so a response placed after
                    // '#' arrives here with no '?'. This page reloads itself with '#' turned into
                    // '?', so the next request carries the parameters as a query.
                    if (CountListeningTimes <= 2)
                    {
                        responseString = @"<html>
                            <head>
                               <script>
                                  window.location = window.location.href.replace('#','?');
                                </script>
                            </head> 
                            <body> 
                               <input type = ""button"" value = ""Please click for authentication "" runat = ""server"" id = ""btn1"" style=""border-radius:8px;padding: 14px 40px;font-size: 12px;background-color: #6593F5;color: white"" onClick = ""window.location = window.location.href.replace('#','?');""/> 
                            </body> 
                        </html>
                            ";
                    }
                    else
                    {
                        // Once the count is past 2, a request without a query gets this page. The
                        // process then exits without saving any login details.
                        responseString = @"<html>
                            <head>
                              <link rel=""stylesheet"" href=""https://maxcdn.bootstrapcdn.com/bootstrap/3.3.7/css/bootstrap.min.css"">
                            <script src = ""https://ajax.googleapis.com/ajax/libs/jquery/3.3.1/jquery.min.js""></script> 
                            <script src = ""https://maxcdn.bootstrapcdn.com/bootstrap/3.3.7/js/bootstrap.min.js"" ></script>
  
                              </head> 
                            <body> 
                                <div class=""alert alert-warning"">
                                <strong> Error!</strong> You Are not authenticated.
                                </div>
                        </html>
                            ";
                    }


                }
                var buffer = System.Text.Encoding.UTF8.GetBytes(responseString);
                response.ContentLength64 = buffer.Length;
                var responseOutput = response.OutputStream;
                responseOutput.Write(buffer, 0, buffer.Length);
                responseOutput.Close();

                listener.Stop();
                // Same test as the page choice above, made before the increment, so counts 0, 1
                // and 2 re-arm and count 3 does not.
                if (CountListeningTimes <= 2)
                {
                    listener.Start();
                    CountListeningTimes = CountListeningTimes + 1;
                    IAsyncResult result2 = listener.BeginGetContext(new AsyncCallback(ListnerCallback), listener);
                    result2.AsyncWaitHandle.WaitOne();
                }
                else if (!requestUrl.Contains('?'))
                {
                    // The error page has been written; the process ends.
                    System.Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                // Logged at level 3, which shows no dialog. The process ends without saving a
                // result.
                Debug.DebugMessage(3, "Error in ListnerCallback :AppContext " + ex.Message);
                System.Environment.Exit(0);
            }
        }

        /// <summary>
        /// Async void: the caller cannot wait for it, and it ends the process through
        /// SaveLoginDetailsFromCallBack, whether the sign-in succeeded or failed.
        /// </summary>
        public async void GetRefreshTokenAsync(string data)
        {
            try
            {
                // ProcessResponseAsync validates the response against State and redeems the code.
                // Errors from the authority come back in loginResult.Error rather than as
                // exceptions.
                var loginResult = await Client.ProcessResponseAsync(data, State);
                // The name is taken by claim type; a result with an error has no user and no name.
                string givenName = loginResult.User?.FindFirst("given_name")?.Value;
                string surName = loginResult.User?.FindFirst("family_name")?.Value;
                LoginResult loginResultObj = new LoginResult();
                loginResultObj.AccessToken = loginResult.AccessToken;
                // Stored as ToString text, so the format follows this machine's current culture.
                loginResultObj.AccessTokenExpiration = loginResult.AccessTokenExpiration.ToString();
                loginResultObj.AuthenticationTime = loginResult.AuthenticationTime.ToString();
                loginResultObj.IdentityToken = loginResult.IdentityToken;
                loginResultObj.RefreshToken = loginResult.RefreshToken;               
                if (!String.IsNullOrEmpty(loginResult.Error))
                {
                    loginResultObj.Error = loginResult.Error;
                    Debug.DebugMessage(3, "login result error " + loginResult.Error);
                }
                else
                {
                    loginResultObj.Error = "";
                }
                var loginResultJson = JsonConvert.SerializeObject(loginResultObj);
                LoginDetails loginDetails = new LoginDetails();
                loginDetails.LoginResult = EncryptClass.Encrypt(loginResultJson);
                // With no name claims this gives a single space. With only given_name X it gives
                // "X ".
                loginDetails.UserName = givenName + " " + surName;
                loginDetails.RedirectUri = RedirectUri;
                SaveLoginDetailsFromCallBack(loginDetails);
            }
            catch (Exception ex)
            {
                // As in CreateOidClient, the failure is saved as an error result, so the add-in stops
                // waiting, and the process ends.
                Debug.DebugMessage(3, "Error in GetRefreshTokenAsync :AppContext " + ex.Message);
                LoginResult loginResultObj = new LoginResult();
                loginResultObj.Error = "Connection Issue";
                LoginDetails loginDetails = new LoginDetails();
                loginDetails.LoginResult = EncryptClass.Encrypt(JsonConvert.SerializeObject(loginResultObj));
                SaveLoginDetailsFromCallBack(loginDetails);
            }
        }


        /// <summary>
        /// Every path ends the process, after saving when loginDetails is not null. Config catches
        /// and logs its own write errors, so a failed write still reaches Exit.
        /// </summary>
        public void SaveLoginDetailsFromCallBack(LoginDetails loginDetails)
        {
            try
            {
                if (loginDetails != null)
                {
                    Config _config = new Config();
                    _config.CheckAndSaveUserConfig(loginDetails);
                }
                System.Environment.Exit(0);
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(3, "Error in SaveLoginDetailsFromCallBack :AppContext " + ex.Message);
                System.Environment.Exit(0);
            }

        }

    }
}
