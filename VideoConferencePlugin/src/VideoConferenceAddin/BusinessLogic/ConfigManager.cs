/*
 * Keeps the stored user login config in step with the system configuration file.
 * CheckSystemConfigFile loads the system config into Globals and reads the user config once into
 * fields. Unless Windows authentication is set, it then compares revision numbers and rewrites the
 * user config when the system revision is higher. That rewrite takes the new URL and clears
 * credentials as the UpdateURL and ResetLogin flags direct. The private getters read only those
 * two fields, so they return defaults until CheckSystemConfigFile has run. The public helpers
 * instead read the user config file afresh: they supply the revision and URL that APIManager.Login
 * saves, and fetch and store the space id.
 */
using System;
using VideoConferenceAddin.VCEntites;


namespace VideoConferenceAddin.BusinessLogic
{
    public   class ConfigManager
    {
        #region Members
        /// <summary>
        /// Filled only by CheckSystemConfigFile; null until then, which makes every private getter
        /// return its default.
        /// </summary>
        SystemCofig sysConfig = null;
        VCLoginEntites vcloginEntites = null;
        #endregion Members

        /// <summary>
        /// With Windows authentication set, neither the revision check nor Globals.LoadGlobals
        /// runs. Otherwise CheckRevision runs first, so any rewrite of the login file happens
        /// before Globals.LoadGlobals.
        /// </summary>
        public void CheckSystemConfigFile()
        {
            try
            {
                Globals.LoadSystemConfig();
                vcloginEntites = new VCJsonConfig().GetUserConfig();
                if (Globals.SystemConfigObj != null)
                {
                    Debug.DebugMessage(3, "SystemConfiguration.json file Found");
                    sysConfig = Globals.SystemConfigObj;
                    if (sysConfig.UseWindowsAuthentication)
                    {
                        Debug.DebugMessage(3, "useWindowsAuthentication is true ");                       
                    }
                    else
                    {
                        Debug.DebugMessage(3, "useWindowsAuthentication is false ");
                        CheckRevision();
                        Globals.LoadGlobals();
                    }
                }
                else
                {
                    Debug.DebugMessage(3, " No SystemConfiguration.json file");
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in CheckSystemConfigFile " + ex.Message);
            }
        }
        /// <summary>
        /// Only a strictly higher system revision triggers a rewrite. System 3 against login 2
        /// updates; 2 against 3, or 3 against 3, does nothing. With no login file, nothing is
        /// written.
        /// </summary>
        private void CheckRevision()
        {
            try
            {
                if (vcloginEntites != null)
                {
                    int systemconfigrevision =
                    GetSystemConfigRevision();
                    int loginrevision = GetLoginRevision();

                    if (systemconfigrevision > loginrevision)
                    {
                        Debug.DebugMessage(3, "Login file need to update from " + loginrevision.ToString() + " to " + systemconfigrevision.ToString());
                        UpdateloginDetails();
                        Debug.DebugMessage(3, "Login file has updated from " + loginrevision.ToString() + " to " + systemconfigrevision.ToString());
                    }
                    else
                    {
                        Debug.DebugMessage(3, "No need to update login file");
                    }
                }
                else
                {
                    Debug.DebugMessage(3, "Login file was not found");
                }


            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in CheckRevision " + ex.Message);
            }
        }

        private int GetLoginRevision()
        {
            int revision = 0;
            try
            {
                if (vcloginEntites != null)
                {
                    if (vcloginEntites.Revision != null)
                    {
                        // A non-numeric revision makes int.Parse throw; the catch keeps 0, so it
                        // compares as the lowest revision.
                        revision = int.Parse(vcloginEntites.Revision);
                        Debug.DebugMessage(3, "Login Revision number is: " + revision.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(3, "Error in GetLoginRevision " + ex.Message);
            }
            return revision;
        }
        private int GetSystemConfigRevision()
        {
            int revision = 0;
            try
            {
                if (sysConfig != null)
                {
                    if (sysConfig.Revision != null)
                    {
                        // Same rule as the login revision: missing or unparsable text counts as 0.
                        revision = int.Parse(sysConfig.Revision);
                        Debug.DebugMessage(3, "System Config Revision number is: " + revision.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in GetSystemConfigRevision " + ex.Message);
            }
            return revision;
        }
        private bool IsUpdateURL()
        {
            bool updateUrl = false;
            try
            {
                if (sysConfig != null)
                {

                    updateUrl = sysConfig.UpdateURL;
                    if (updateUrl)
                        Debug.DebugMessage(3, "Need to update URL");
                    else
                        Debug.DebugMessage(3, "No need to update URL");

                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in IsUpdateURL " + ex.Message);
            }
            return updateUrl;
        }
        private bool IsResetLogin()
        {
            bool updateLogin = false;
            try
            {
                if (sysConfig != null)
                {
                    updateLogin = sysConfig.ResetLogin;
                    if (updateLogin)
                        Debug.DebugMessage(3, "Need to reset username and Password");
                    else
                        Debug.DebugMessage(3, "No need to reset username and Password");

                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in IsResetLogin " + ex.Message);
            }
            return updateLogin;
        }
        /// <summary>
        /// Builds a new VCLoginEntites from exactly these fields and hands it to SaveUserConfig.
        /// The stored revision is taken afresh from the system config.
        /// </summary>
        private void UpdateLoginDetails(string user, string pass, string revision, string url, string loginResult, string redirectUri)
        {
            try
            {
                VCJsonConfig configObj = new VCJsonConfig();
                configObj.SaveUserConfig(new VCLoginEntites()
                {
                    URL = url,
                    UserName = user,
                    Password = pass,
                    Revision = GetSystemConfigRevision().ToString(),
                    LoginResult=loginResult,
                    RedirectUri = redirectUri
                });

            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in UpdateLoginDetails " + ex.Message);
            }
        }
        private string GetLoginURL()
        {
            string login_url = "";
            try
            {
                if (vcloginEntites != null)
                {
                    if (vcloginEntites.URL != null)
                        login_url = vcloginEntites.URL;
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in GetLoginURL " + ex.Message);
            }

            return login_url;
        }
        private string GetLoginUsername()
        {
            string login_username = "";
            try
            {
                if (vcloginEntites != null)
                {
                    if (vcloginEntites.UserName != null)
                        login_username = vcloginEntites.UserName;
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in GetLoginUsername " + ex.Message);
            }

            return login_username;
        }
        private string GetLoginResult()
        {
            string login_loginResult = "";
            try
            {
                if (vcloginEntites != null)
                {
                    if (vcloginEntites.LoginResult != null)
                        login_loginResult = vcloginEntites.LoginResult;
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in GetLoginResult " + ex.Message);
            }

            return login_loginResult;
        }
        private string GetRedirectUrl()
        {
            string redirectUri = "";
            try
            {
                if (vcloginEntites != null)
                {
                    if (vcloginEntites.RedirectUri != null)
                        redirectUri = vcloginEntites.RedirectUri;
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in GetLoginResult " + ex.Message);
            }

            return redirectUri;
        }
        private string GetLoginPassword()
        {
            string login_password = "";
            try
            {
                if (vcloginEntites != null)
                {
                    if (vcloginEntites.Password != null)
                        login_password = vcloginEntites.Password;
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in GetLoginPassword " + ex.Message);
            }

            return login_password;
        }
        /// <summary>
        /// The rewritten file gets the system revision. Its URL is ConferenceManagerUri when
        /// UpdateURL is set, otherwise the stored URL. User name, password and login result are
        /// copied over only when ResetLogin is false, and are left empty otherwise. The redirect
        /// URI is always copied. The password is copied as stored, still encrypted.
        /// </summary>
        private void UpdateloginDetails()
        {
            string username = "";
            string password = "";
            string url = "";
            string revisionumber = "";
            string loginResult = "";
            string redirectUri = "";
            try
            {
                revisionumber = GetSystemConfigRevision().ToString();
                if (IsUpdateURL())
                    url = sysConfig.ConferenceManagerUri;
                else
                    url = GetLoginURL();
                if (!IsResetLogin())
                {
                    username = GetLoginUsername();
                    password = GetLoginPassword();
                    loginResult = GetLoginResult();
                }
                if (vcloginEntites != null)
                {
                    redirectUri = GetRedirectUrl();
                    UpdateLoginDetails(username, password, revisionumber, url,loginResult,redirectUri);
                }
             

            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in UpdateloginDetails " + ex.Message);
            }
        }
        #region public methods

        /// <summary>
        /// Reads the user config file afresh rather than the field. A stored revision wins. With no
        /// file, the system config's revision is used, otherwise "0". A file whose revision is null
        /// also gives "0", without consulting the system config.
        /// </summary>
        public string GetLoginRevisionNumber()
        {
            VCLoginEntites vcLoginEntites = new VCJsonConfig().GetUserConfig();
            string revisionnumber = "0";
            try
            {
                if (vcLoginEntites != null)
                {
                    if (vcLoginEntites.Revision != null)
                    {
                        revisionnumber = vcLoginEntites.Revision;
                    }
                }
                else
                {
                    SystemCofig sysConfig = Globals.SystemConfigObj;
                    if (sysConfig != null)
                    {
                        if (sysConfig.Revision != null)
                        {
                            revisionnumber = sysConfig.Revision;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(3, "Error in GetLoginRevisionNumber " + ex.Message);
            }
            return revisionnumber;

        }
        public string GetLoginsURL()
        {
            VCLoginEntites vcLoginEntites = new VCJsonConfig().GetUserConfig();
            string url = "";
            try
            {
                if (vcLoginEntites != null)
                {
                    if (!string.IsNullOrEmpty(Globals.TextboxURL))
                        url = Globals.TextboxURL;
                    else
                    if (vcLoginEntites.URL != null)
                    {
                        url = vcLoginEntites.URL;
                    }
                }
                else
                {
                    SystemCofig sysConfig = Globals.SystemConfigObj;
                    if (sysConfig != null)
                    {
                        if (sysConfig.ConferenceManagerUri != null)
                        {
                            url = sysConfig.ConferenceManagerUri;
                        }
                    }
                    else
                    {
                        url = Globals.URL;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(3, "Error in GetLoginRevisionNumber " + ex.Message);
            }

            //double check for URI validation
            url = CheckForGetValidURL(url);
            

            return url;

        }
        #endregion
        #region private Methods

        string CheckForGetValidURL(string url)
        {
            string strtemp = url;
            try
            {
                if (!strtemp.ToLower().StartsWith("https"))
                {
                    // A plain http scheme gives way to https rather than getting a second scheme.
                    if (strtemp.ToLower().StartsWith("http://"))
                        strtemp = strtemp.Substring(7);
                    strtemp = "https://" + strtemp;
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(3, "Error in CheckForGetValidURL " + ex.Message);
            }
            return strtemp;

        }
        /// <summary>
        /// Fetches the space id only when no user config exists or its CoSpaceId is empty, so an
        /// already stored id is never refreshed here.
        /// </summary>
        public void SetCoSpaceId()
        {
            try
            {
                var jsonObj = new VCJsonConfig();
                var userFile = jsonObj.GetUserConfig();

                if (userFile != null)
                {
                    if (string.IsNullOrEmpty(userFile.CoSpaceId))
                        SaveCoSpaceId();
                }
                else
                {
                    SaveCoSpaceId();
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(3, "Error in SetCoSpaceId " + ex.Message);
            }
        }
        /// <summary>
        /// Uses a new APIManager, so the request carries none of the cookies from a login made
        /// through another instance. "-1" means the lookup failed, and then neither
        /// Globals.CoSpaceId nor the file is touched. The object handed to SaveUserConfig sets only
        /// CoSpaceId.
        /// </summary>
        void SaveCoSpaceId()
        {
            try
            {
                var spaceId = new APIManager().GetCoSpaceId();
                if (spaceId != "-1")
                {
                    Globals.CoSpaceId = spaceId;
                    var jsonObj = new VCJsonConfig();
                    jsonObj.SaveUserConfig(new VCLoginEntites()
                    {
                        CoSpaceId = spaceId
                    });
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(3, "Error in SaveCoSpaceId " + ex.Message);
            }
        }

        #endregion

    }

}
