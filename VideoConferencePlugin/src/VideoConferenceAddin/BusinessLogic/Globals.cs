/*
 * Holds the add-in's shared static state: the Outlook application and namespace, folder paths, the
 * loaded configuration objects, the server URL, the logged-in user and various UI flags.
 * LoadGlobals has to run first, because the config loaders and VCJsonConfig build their file paths
 * from AppDataFilePath. GetConfigDetails then fills URL, using the machine-wide
 * SystemConfiguration.json if it exists and otherwise the per-user configResult.json and
 * logins.json. Every loader catches its own exceptions and only logs them, so a failed load shows
 * up as a field left null or empty.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Microsoft.Office.Interop.Outlook;
using VideoConferencePlugin.Models;
using VideoConferenceAddin.VCEntites;
using System.Runtime.InteropServices;

namespace VideoConferenceAddin.BusinessLogic
{
    class Globals
    {
        /// <summary>
        /// Set elsewhere. LoadCurrentUser reads the current user through objNS, and VCManager uses
        /// objOutlook to reach the active inspector.
        /// </summary>
        internal static _Application objOutlook = null;
        internal static Microsoft.Office.Interop.Outlook.NameSpace objNS = null;
        internal static string AppDataFilePath = "";
        internal static string TempFolderPath = "";
        internal static bool DebugMe = false;
        internal static bool shown = false;
        internal static int DebugLevel = 4;
        internal static OutlookConfig ConfigObj = null;
        internal static SystemCofig SystemConfigObj = null;
        internal static VCProxyEntites ProxyDetails = null;
        internal static ManifestModel Manifest = null;
        internal static string OLCurrentUser = "";
        internal static string URL = "";
        internal static string TextboxURL = "";
        internal static Recipient OLCurrentRecipient = null;
        internal static bool LoginStatus;
        internal static bool ShowUpdatepopUp = true;
        internal static APIManager APIManagerObj = null;
        internal static Authenticationtype LoggedInMode;
        internal static int formWidth = 0;
        /// <summary>
        /// Stays false while ShowConfigForm's message box is open, so calls made during that time
        /// do nothing.
        /// </summary>
        internal static bool IsMessageClick = true;
        /// <summary>
        /// Shared with VCJsonConfig, which writes this value into logins.json when saving and fills
        /// it from the file when it is still empty.
        /// </summary>
        internal static string CoSpaceId = "";
        internal static int DPI = 100;
        internal static string CurrentAppVersion = "";
       
        internal static void LoadGlobals()
        {
            try
            {
                // The trailing backslash matters, because file names are appended directly, as in
                // AppDataFilePath + "logins.json".
                AppDataFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\VideoConferencingPlugin\";
                TempFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\VideoConferencingPlugin\Temp";

                // CreateDirectory is only reached when the folder is missing. TempFolderPath sits
                // under AppDataFilePath, so the parent is created first.
                if (!Directory.Exists(AppDataFilePath))
                    Directory.CreateDirectory(AppDataFilePath);
                if (!Directory.Exists(TempFolderPath))
                    Directory.CreateDirectory(TempFolderPath);

            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in LoadGlobals in Globals " + ex.Message);
            }
        }

        internal static void LoadLocalConfig()
        {
            try
            {
                // A missing configResult.json leaves ConfigObj as it was, which is null unless
                // something loaded it earlier.
                if(File.Exists(AppDataFilePath + "configResult.json"))
                {
                    string data = File.ReadAllText(AppDataFilePath + "configResult.json");
                    ConfigObj = JsonConvert.DeserializeObject<OutlookConfig>(data);
                }

            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in LoadLocalConfig in Globals " + ex.Message);

            }
        }
        internal static void LoadSystemConfig()
        {
            // CommonApplicationData is the machine-wide folder shared by all users, so this file
            // applies to every account on the computer.
            string SystemWideConfigPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\VideoConferencingPlugin\";
            try
            {
                if (System.IO.File.Exists(SystemWideConfigPath + "SystemConfiguration.json"))
                {
                    string data = File.ReadAllText(SystemWideConfigPath + "SystemConfiguration.json");
                    SystemConfigObj = JsonConvert.DeserializeObject<SystemCofig>(data);
                    Debug.DebugMessage(3, "SystemConfiguration.json file found. ");
                }
                else
                {
                    Debug.DebugMessage(3, "SystemConfiguration.json not file found. ");
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in LoadSystemConfig in Globals " + ex.Message);
            }
        }
        /// <summary>
        /// Machine-wide config takes precedence. When SystemConfiguration.json loads, URL comes
        /// from ConferenceManagerUri, even if that value is null. Otherwise URL is taken from
        /// logins.json, but only when configResult.json also loaded and the saved URL is not empty.
        /// For example, with no system file, configResult.json present and a saved URL in
        /// logins.json, URL becomes that saved value. With configResult.json absent, URL keeps its
        /// previous value.
        /// </summary>
        internal static void GetConfigDetails()
        {
            try
            {
                LoadSystemConfig();
                if (SystemConfigObj != null)
                {
                    URL = SystemConfigObj.ConferenceManagerUri;
                }
                else
                {
                    LoadLocalConfig();
                    VCJsonConfig JsonConfigObj = new VCJsonConfig();
                    // GetUserConfig also copies the saved CoSpaceId into Globals.CoSpaceId when
                    // that is still empty.
                    VCLoginEntites _loginentites = JsonConfigObj.GetUserConfig();

                    if (ConfigObj != null)
                    {
                        if (_loginentites != null)
                        {
                            if (!String.IsNullOrEmpty(_loginentites.URL))
                                URL = _loginentites.URL;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in GetConfigDetails in Globals " + ex.Message);
            }
        }
        /// <summary>
        /// Reads the Outlook session's current user and keeps its display name in OLCurrentUser. On
        /// failure the name stays at its previous value.
        /// </summary>
        internal static void LoadCurrentUser()
        {
            try
            {
                OLCurrentRecipient = objNS.CurrentUser;
                OLCurrentUser = OLCurrentRecipient.Name.ToString();
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in LoadCurrentUser in Globals " + ex.Message);
                return;
            }
            finally
            {
                // Runs on success and on failure alike. It releases the COM reference to the
                // recipient and forces a garbage collection so Outlook can free the object.
                if (OLCurrentRecipient != null && Marshal.IsComObject(OLCurrentRecipient))
                    Marshal.ReleaseComObject(OLCurrentRecipient);
                GC.Collect();
            }
        }
    }

    /// <summary>
    /// The shape of configResult.json. Json.NET maps keys to these properties, and any key missing
    /// from the file keeps its default value (null, 0 or false).
    /// </summary>
    public class OutlookConfig
    {
        public string CostCode
        {
            get; set;
        }
        public string DefaultAppointmentBody
        {
            get; set;
        }
        public string DefaultAppointmentSubject
        {
            get; set;
        }
        public int DefaultSetupTimeMinutes
        {
            get; set;
        }
        public string LoginUrl
        {
            get; set;
        }
        public string PluginButtonCaption
        {
            get; set;
        }
        public bool PluginButtonVisibility
        {
            get; set;
        }
        public string PluginUpgradeURL
        {
            get; set;
        }
        public string PluginVersion
        {
            get; set;
        }
        public string ScheduleConferenceButtonCaption
        {
            get; set;
        }
        public string ServerAddress
        {
            get; set;
        }
        public string ServiceName
        {
            get; set;
        }
        public bool SetCostCode
        {
            get; set;
        }
        /// <summary>
        /// A string, not a number, so the JSON value is kept as text.
        /// </summary>
        public string SynchronizationPeriodMinutes
        {
            get; set;
        }
        public string VirtualDirectory
        {
            get; set;
        }
    }
    /// <summary>
    /// The shape of the machine-wide SystemConfiguration.json that LoadSystemConfig deserializes.
    /// Its ConferenceManagerUri overrides the per-user URL in GetConfigDetails.
    /// </summary>
    public class SystemCofig
    {
        public string VQPluginButtonCaption
        {
            get; set;
        }
        public string ScheduleConferenceButtonCaption
        {
            get; set;
        }
        public string ConferenceManagerUri
        {
            get; set;
        }
        public bool SavePassword
        {
            get; set;
        }
        public bool UseWindowsAuthentication
        {
            get; set;
        }
        public string Revision
        {
            get; set;
        }
        public bool UpdateURL
        {
            get; set;
        }
        public bool ResetLogin
        {
            get; set;
        }
        public string IdentityAuthorityUri
        {
            get; set;
        }
        public bool IsPerMachine
        {
            get; set;
        }
    }
}
