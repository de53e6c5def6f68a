/*
 * Outlook add-in module that adds an explorer ribbon group with Configuration and About buttons,
 * an appointment-inspector button for call details, and an explorer command bar for hosts that do
 * not use the ribbon. At startup it loads global and system configuration, sets captions from
 * whichever configuration exists, stores the Outlook application and MAPI namespace in Globals,
 * and settles the authentication and upgrade mode from a downloaded manifest or an endpoint probe.
 * Both ribbon buttons go through CheckforUpgrade, which offers a verified installer download when
 * the manifest asks for an upgrade and a newer version exists; otherwise it opens the
 * configuration form or runs CheckVQURLAvailable. CheckVQURLAvailable picks one of three sign-in
 * paths before it reserves the call URI: Windows authentication, the identity-server token, or a
 * stored login. The click paths read the Globals state that startup fills in.
 */
using AddinExpress.MSO;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.IO;
using RestSharp;
using VideoConferenceAddin.VCEntites;
using VideoConferenceAddin.BusinessLogic;
using System.Net;
using VideoConferencePlugin.Models;
using VideoConferencePlugin.Presentation;
using Newtonsoft.Json;
using VideoConferencePlugin.BusinessLogic;
using System.Threading.Tasks;

namespace VideoConferenceAddin
{
    /// <summary>
    /// COM registration attributes: ComVisible, ProgId and Guid let Office locate and create this
    /// module through COM.
    /// </summary>
    [
  ComVisible(true),
  ProgId("VideoConferenceAddin.AddinModule"),
  Guid("C51904F2-A0A7-420B-B7DA-4CA8008617C0"),
  CLSCompliant(false)
    ]
    public class AddinModule : ADXAddinModule
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components;
        //Inbox Explorer ribbon tab
        private ADXRibbonTab adxRibTabExpl;

        //Outlook Explorer ribbon group
        private ADXRibbonGroup adxRibGrpMain;

        //Outlook Explorer ribbon button
        private ADXRibbonButton adxRibBtnConfiguration;

        private ADXRibbonButton adxRibBtnAbout;


        //Outlook Inspector  ribbon tab
        private ADXRibbonTab adxRbnTabInsp;

        //Outlook Inspector ribbon group
        private ADXRibbonGroup adxRibGrpInsp;

        //Outlook Inspector ribbon button
        private ADXRibbonButton adxRibBtnAddVideoConf;
        /// <summary>
        /// Raises NewInspector for every inspector Outlook opens; InitializeComponent wires it to
        /// adxOutlookEvents_NewInspector, which shows or hides the inspector group.
        /// </summary>
        private ADXOutlookAppEvents adxOutlookEvents;

        /// <summary>
        /// Designer image lists with the first icons. AddinModule_OnRibbonBeforeCreate moves all
        /// five buttons onto image lists built from resources when it runs without error.
        /// </summary>
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ImageList imageList2;
        /// <summary>
        /// Explorer command bar for hosts that do not use the ribbon; startup turns off
        /// UseForRibbon when Outlook's major version is above 13.
        /// </summary>
        private ADXOlExplorerCommandBar adxOlExplCmdBarVQ;
        private ADXCommandBarButton adxCmdBarBtnConfiguration;
        private ADXCommandBarButton adxCmdBarBtnAbout;

        VCJsonConfig _vcjsonconfig = new VCJsonConfig();
        /// <summary>
        /// Visual styles are enabled before the components are built, so forms opened later by the
        /// add-in draw with the themed look.
        /// </summary>
        public AddinModule()
        {
            Application.EnableVisualStyles();
            InitializeComponent();
        }
        /// <summary>
        /// Creates the container on first request, so Add-in Express can attach components even if
        /// this is called before InitializeComponent assigns it.
        /// </summary>
        public override System.ComponentModel.IContainer GetContainer()
        {
            if (components == null)
                components = new System.ComponentModel.Container();
            return components;
        }
        /// <summary>
        /// Runs during COM registration and hands the module type to Add-in Express to write its
        /// registry entries.
        /// </summary>
        [ComRegisterFunction()]
        public static void AddinRegister(Type t)
        {
            ADXAddinModule.ADXRegister(t);
        }
        /// <summary>
        /// Runs during COM unregistration and lets Add-in Express remove what ADXRegister wrote.
        /// </summary>
        [ComUnregisterFunction()]
        public static void AddinUnregister(Type t)
        {
            ADXAddinModule.ADXUnregister(t);
        }

        public override void UninstallControls()
        {
            base.UninstallControls();
        }
        /// <summary>
        /// Uses an 'as' cast, so it returns null when the running Add-in Express module is not an
        /// AddinModule.
        /// </summary>
        public static AddinModule CurrentInstance
        {
            get { return ADXAddinModule.CurrentInstance as AddinModule; }
        }
        /// <summary>
        /// Returns null when the host application is not an Outlook application.
        /// </summary>
        public Outlook._Application OutlookApp
        {
            get { return this.HostApplication as Outlook._Application; }
        }

        /// <summary>
        /// Handler is async void because the ribbon event returns void. Awaiting
        /// CheckforUpgrade(true) makes the upgrade check run before the configuration form is
        /// shown. CheckforUpgrade catches and logs its own exceptions.
        /// </summary>
        private async void adxRibBtnConfiguration_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            await CheckforUpgrade(true);
        }

        /// <summary>
        /// Reports the token state as "valid", "Expired" or "noAccessToken", and as "" when
        /// LoginResult, the decrypted text or the deserialized object is null, or when an exception
        /// occurs. CheckVQURLAvailable sends "" to its else branch, the same as "noAccessToken".
        /// Example: expiry 10:00 UTC checked at 09:59 gives "valid"; checked at exactly 10:00 it
        /// gives "Expired", because the test is strictly greater-than.
        /// </summary>
        private string CheckAccessTokenExpiration()
        {
            string result = "";
            try
            {
                VCJsonConfig objjsonconfig = new VCJsonConfig();
                VCLoginEntites loginFile = objjsonconfig.GetUserConfig();

                if (loginFile != null)
                {
                    EnDecrypt enDecrypt = new EnDecrypt();
                    if (loginFile.LoginResult != null)
                    {
                        string loginResultJson = enDecrypt.Decrypt(loginFile.LoginResult);
                        if (loginResultJson != null)
                        {
                            LoginResult loginResultObj = JsonConvert.DeserializeObject<LoginResult>(loginResultJson);
                            if (loginResultObj != null)
                            {

                                string accesstoken = loginResultObj.AccessToken;
                                if (!string.IsNullOrEmpty(accesstoken))
                                {
                                    // ToUniversalTime treats a value of unspecified kind as local
                                    // time, so the expiry is moved to UTC before it is compared
                                    // with DateTime.UtcNow.
                                    if ((Convert.ToDateTime(loginResultObj.AccessTokenExpiration)).ToUniversalTime() > DateTime.UtcNow)
                                    {
                                        result = "valid";
                                    }
                                    else
                                    {
                                        result = "Expired";
                                    }
                                }
                                else
                                {
                                    result = "noAccessToken";
                                }
                            }
                        }
                    }
                }
                else
                {
                    result = "noAccessToken";
                }
            }
            catch (Exception ex)
            {
                // The error is only logged, so the caller gets "" rather than an exception.
                BusinessLogic.Debug.DebugMessage(2, "Error in AddinModule_CheckAccessTokenIsThere " + ex.Message);
            }
            return result;
        }


        private void adxRibBtnAbout_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            ShowAboutUs();
        }

        private void AddinModule_AddinInitialize(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// Order matters here. Globals and tracing load first so later steps can log. TLS 1.2 is
        /// set before the manifest download. The system configuration file is checked and loaded
        /// before the cached details are read. Exceptions from any step, including the rethrow in
        /// DetermineAuthandUpgradeMode, land in the catch below. That also skips the command-bar
        /// step at the end.
        /// </summary>
        private void AddinModule_AddinStartupComplete(object sender, EventArgs e)
        {
            try
            {
                Globals.LoadGlobals();
                BusinessLogic.Debug.InitialiseTrace();
                // Sets the process-wide ServicePointManager protocol, which affects every later
                // HTTP call in the Outlook process that uses it.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                ConfigManager objConfigMgr = new ConfigManager();

                objConfigMgr.CheckSystemConfigFile();
                Globals.LoadSystemConfig();
                // Load cached configuration if exists
                Globals.GetConfigDetails();

                // With no system configuration, captions come from the local configuration.
                // Otherwise the system configuration sets the captions and may hide the
                // Configuration button.
                if (Globals.SystemConfigObj == null)
                {
                    SetRibbonCaption();
                }
                else
                {
                    SetConfigForm();
                    SetConfigButton();
                    // A stored password is cleared when the system configuration forbids saving
                    // it, unless the logged-in mode is Legacy.
                    if (!Globals.SystemConfigObj.SavePassword && Globals.LoggedInMode!=Authenticationtype.Legacy)
                    {
                        DeleteExistingPassword();
                    }
                }
                Globals.objOutlook = (Outlook._Application)this.HostApplication;
                Globals.objNS = Globals.objOutlook.GetNamespace("MAPI");
                Globals.CurrentAppVersion = this.GetType().Assembly.GetName().Version.ToString(3);
                BusinessLogic.Debug.DebugMessage(3, "Plugin version:" + Globals.CurrentAppVersion);

                // Records whether Add-in Express registered the add-in for all users.
                if (Globals.SystemConfigObj != null)
                    Globals.SystemConfigObj.IsPerMachine = RegisterForAllUsers;

                DetermineAuthandUpgradeMode();


                // Outlook.Version starts with the major number, for example "16.0.0.1234" gives
                // 16. Any major above 13 stops the command bar from being used in ribbon mode.
                if (Convert.ToInt32(Globals.objOutlook.Version.Split('.')[0]) > 13)
                    this.adxOlExplCmdBarVQ.UseForRibbon = false;
            }
            catch (Exception ex)
            {
                BusinessLogic.Debug.DebugMessage(2, "Error in AddinModule_AddinStartupComplete in AddinModule " + ex.Message);
            }

        }

        /// <summary>
        /// When the manifest downloads, this method leaves Globals.Manifest untouched. Only on
        /// failure does it build a fallback manifest: identity-server authentication if the
        /// endpoint exists, legacy otherwise. Upgrades are disabled in both cases.
        /// </summary>
        private static void DetermineAuthandUpgradeMode()
        {
            try
            {
                APIManager apiMgr = new APIManager();

                if (!apiMgr.DownloadManifestFile())
                {
                    BusinessLogic.Debug.DebugMessage(2, "DetermineAuthandUpgradeMode() manifest cannot be downloaded");
                    ManifestModel manifestObj = new ManifestModel();
                    if (apiMgr.CheckEndpointExists())
                    {
                        BusinessLogic.Debug.DebugMessage(2, "DetermineAuthandUpgradeMode() authmode : Idserver");
                        manifestObj.AuthenticationMode = "AuthenticationMode.IdentityServer";
                        manifestObj.UpgradeMode = "UpgradeMode.Disabled";
                    }
                    else
                    {
                        BusinessLogic.Debug.DebugMessage(2, "DetermineAuthandUpgradeMode() authmode : Legacy");
                        manifestObj.AuthenticationMode = "AuthenticationMode.Legacy";
                        manifestObj.UpgradeMode = "UpgradeMode.Disabled";
                    }
                    Globals.Manifest = manifestObj;
                }
            }
            catch (Exception ex)
            {
                VideoConferenceAddin.BusinessLogic.Debug.DebugMessage(2, "DetermineAuthandUpgradeMode() Error:" + ex.Message);
                // Rethrows after logging, so the startup handler's catch receives the failure.
                throw ex;
            }
        }

        /// <summary>
        /// Rewrites the user configuration only when it holds a non-empty password, so nothing is
        /// saved when there is nothing to clear. Failures are only logged.
        /// </summary>
        private void DeleteExistingPassword()
        {
            try
            {
                VCJsonConfig objjsonconfig = new VCJsonConfig();
                VideoConferenceAddin.VCEntites.VCLoginEntites loginFile = objjsonconfig.GetUserConfig();
                if (loginFile != null)
                {
                    if (!string.IsNullOrEmpty(loginFile.Password))
                    {
                        loginFile.Password = null;
                        objjsonconfig.SaveUserConfig(loginFile);
                        BusinessLogic.Debug.DebugMessage(2, "Deleted existing passsword when isPasswordSave false ");
                    }
                }
            }
            catch (Exception ex)
            {
                BusinessLogic.Debug.DebugMessage(2, "Error in DeleteExistingPassword():AddinModule " + ex.Message);
            }
        }

        /// <summary>
        /// The inspector button goes through the same upgrade gate as Configuration, but continues
        /// into the call path with isConfigForm false.
        /// </summary>
        private async void adxRibBtnAddVideoConf_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            await CheckforUpgrade(false);
        }

        /// <summary>
        /// Refreshes the access token and reserves the call URI when it succeeds
        /// </summary>
        /// <param name="myAppointment"></param>
        private async void UpdateAccessTokenWhenExpiredAsync(Outlook.AppointmentItem myAppointment)
        {
            // Called without await from CheckVQURLAvailable, so control returns there at the first
            // await. The caller's finally block (COM release, cursor reset) therefore runs before
            // the refresh result is known.
            try
            {
                IdentityModelHandler identityModelHandler = new IdentityModelHandler();
                VCManager _vcmanager = new VCManager();

                VCJsonConfig ObjJsonConfig = new VCJsonConfig();
                VCLoginEntites loginFile = ObjJsonConfig.GetUserConfig();
                EnDecrypt enDecrypt = new EnDecrypt();

                //get refresh token
                if (loginFile != null)
                {
                    // The stored login result is encrypted JSON; it is decrypted and deserialized
                    // to get the refresh token.
                    string loginResultJson = enDecrypt.Decrypt(loginFile.LoginResult);

                    if (!string.IsNullOrEmpty(loginResultJson))
                    {
                        LoginResult loginResultObj = JsonConvert.DeserializeObject<LoginResult>(loginResultJson);
                        if (loginResultObj != null)
                        {
                            //Get AccessToken through refresh token
                            await identityModelHandler.GetAndSetAccessTokenAsync(loginFile.RedirectUri, loginResultObj.RefreshToken, loginFile, loginResultObj);
                            // Three outcomes. "success" reserves the URI and shows the button
                            // again. "error" opens the configuration form modally so the user can
                            // sign in again. Any other result is reported as a network problem.
                            if (identityModelHandler.ResultForAccessTokenUpdate == "success")
                            {
                                _vcmanager.AddUriReservation();
                                SetButtonsAfterUriReservation();
                            }
                            else if (identityModelHandler.ResultForAccessTokenUpdate == "error")
                            {
                                Configuration frmObjcon = new Configuration(true);
                                frmObjcon.StartPosition = FormStartPosition.CenterScreen;
                                frmObjcon.ShowDialog();
                            }
                            else
                            {
                                MessageBox.Show(SSOLoginMessages.NetworkIssue, "Configuration Information", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during the refresh is shown to the user as the same network-issue
                // message and logged.
                MessageBox.Show(SSOLoginMessages.NetworkIssue, "Configuration Information", MessageBoxButtons.OK);
                BusinessLogic.Debug.DebugMessage(2, "Error in adxRibBtnAddVideoConf_OnClick in AddinModule " + ex.Message);
            }
        }

        /// <summary>
        /// Check the config file is using windows Authentication
        /// </summary>
        /// <returns></returns>
        private bool IsUseWindowsAuthentication()
        {
            // Returns true only when a system configuration exists and its
            // UseWindowsAuthentication flag is set; the local configuration is never consulted.
            bool useWindowsAuth = false;
            try
            {
                if (Globals.SystemConfigObj != null)
                {
                    if (Globals.SystemConfigObj.UseWindowsAuthentication)
                        useWindowsAuth = true;
                    else
                        useWindowsAuth = false;
                }
                else
                {
                    useWindowsAuth = false;
                }
            }
            catch (Exception ex)
            {
                BusinessLogic.Debug.DebugMessage(2, "Error in IsUseWindowsAuthentication in AddinModule " + ex.Message);
            }
            return useWindowsAuth;
        }

        /// <summary>
        /// Only the inspector Add button is made visible again; its group's visibility is left as
        /// NewInspector set it.
        /// </summary>
        private void SetButtonsAfterUriReservation()
        {
            adxRibBtnAddVideoConf.Visible = true;
        }

        /// <summary>
        /// For appointment items, shows the inspector group and button only when the current user
        /// matches the organizer. If either value is null the user counts as organizer, because
        /// bIsOrganiser starts as true. For any other item type, visibility is left as it was.
        /// </summary>
        private void adxOutlookEvents_NewInspector(object sender, object inspector, string folderName)
        {
            Outlook.Inspector objInspector = null;
            Outlook.AppointmentItem appointmentItem = null;
            object item = null;
            // Refreshes Globals.OLCurrentUser before it is compared with the organizer.
            Globals.LoadCurrentUser();

            try
            {
                objInspector = inspector as Outlook.Inspector;
                item = objInspector.CurrentItem;
                if (item != null)
                {
                    appointmentItem = item as Outlook.AppointmentItem;
                    if (appointmentItem != null)
                    {
                        string olCurrentUser = Globals.OLCurrentUser;
                        string objOrganizer = appointmentItem.Organizer;
                        bool bIsOrganiser = true;
                        if (Globals.OLCurrentUser != null && objOrganizer != null)
                        {
                            // string.Equals is ordinal and case-sensitive, so names that differ
                            // only in letter case count as a different organizer and the controls
                            // are hidden.
                            bIsOrganiser = olCurrentUser.Equals(objOrganizer);
                        }

                        if (bIsOrganiser)
                        {
                            adxRibGrpInsp.Visible = true;
                            adxRibBtnAddVideoConf.Visible = true;
                        }
                        else
                        {
                            adxRibBtnAddVideoConf.Visible = false;
                            adxRibGrpInsp.Visible = false;
                        }
                    }
                    else
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                BusinessLogic.Debug.DebugMessage(2, "Error in adxOutlookEvents_NewInspector  in AddinModule " + ex.Message);
            }
            finally
            {
                // appointmentItem is the same reference as item, so releasing item here covers
                // both.
                if (item != null && Marshal.IsComObject(item))
                    Marshal.ReleaseComObject(item);
            }
        }

        /// <summary>
        /// Unlike the ribbon Configuration button, this command-bar button opens the form directly
        /// without the upgrade check.
        /// </summary>
        private void adxCmdBarBtnConfiguration_Click(object sender)
        {
            VCManager objCallManager = new VCManager();
            objCallManager.ShowConfigForm(false);
            Globals.ShowUpdatepopUp = false;//Since it is not a view change it will be false for availability check
        }
        private void adxCmdBarBtnAbout_Click(object sender)
        {
            ShowAboutUs();
        }

        /// <summary>
        /// Reads SystemConfigObj without a null check; its only caller runs it after confirming the
        /// object exists.
        /// </summary>
        private void SetConfigForm()
        {
            adxRibGrpMain.Caption = Globals.SystemConfigObj.VQPluginButtonCaption;
            // Inspector
            adxRibBtnAddVideoConf.Caption = Globals.SystemConfigObj.ScheduleConferenceButtonCaption;
        }


        /// <summary>
        /// Under Windows authentication the ribbon Configuration button is hidden; nothing in this
        /// module shows it again.
        /// </summary>
        private void SetConfigButton()
        {
            if (Globals.SystemConfigObj.UseWindowsAuthentication)
            {
                adxRibBtnConfiguration.Visible = false;
            }
        }

        /// <summary>
        /// Fallback when no system configuration exists. If the local configuration is also null,
        /// the designer captions stay.
        /// </summary>
        private void SetRibbonCaption()
        {
            BusinessLogic.Debug.DebugMessage(3, "System Configuration file is not found.");
            Globals.LoadLocalConfig();
            if (Globals.ConfigObj != null)
            {
                adxRibGrpMain.Caption = Globals.ConfigObj.PluginButtonCaption;
                // Inspector
                adxRibBtnAddVideoConf.Caption = Globals.ConfigObj.ScheduleConferenceButtonCaption;
            }
        }

        /// <summary>
        /// Keeps one About window: a form registered in Application.OpenForms under "About" is
        /// brought to front instead of a new one being created. The form is modeless.
        /// </summary>
        private void ShowAboutUs()
        {
            About frmObj = Application.OpenForms["About"] as About;

            try
            {
                if (frmObj == null)
                {
                    frmObj = new About();
                    frmObj.StartPosition = FormStartPosition.CenterScreen;
                    frmObj.Show();
                }

                else
                    frmObj.BringToFront();
            }
            catch (Exception ex)
            {
                BusinessLogic.Debug.DebugMessage(2, "Error in adxRibBtnAbout_OnClick in AddinModule " + ex.Message);
            }
        }


        /// <summary>
        /// Replaces the designer image lists with lists built from resources. The 32px list holds
        /// Configuration (0), Add (1) and Update (2); the inspector button takes index 2. The 16px
        /// list holds About (0) and Configuration16 (1). Colour depth is 32-bit so icon
        /// transparency is kept.
        /// </summary>
        private void AddinModule_OnRibbonBeforeCreate(object sender, string ribbonId)
        {
            try
            {
                ImageList imgList = new ImageList();
                imgList.ColorDepth = ColorDepth.Depth32Bit;
                imgList.TransparentColor = Color.Transparent;
                imgList.ImageSize = new System.Drawing.Size(32, 32);
                imgList.Images.Add(VideoConferencePlugin.Properties.Resources.Configuration);
                imgList.Images.Add(VideoConferencePlugin.Properties.Resources.Add);
                imgList.Images.Add(VideoConferencePlugin.Properties.Resources.Update);


                ImageList smallImgList = new ImageList();
                smallImgList.ColorDepth = ColorDepth.Depth32Bit;
                smallImgList.TransparentColor = Color.Transparent;
                smallImgList.ImageSize = new System.Drawing.Size(16, 16);
                smallImgList.Images.Add(VideoConferencePlugin.Properties.Resources.About);
                smallImgList.Images.Add(VideoConferencePlugin.Properties.Resources.Configuration16);

                adxRibBtnConfiguration.ImageList = imgList;
                adxRibBtnConfiguration.Image = 0;
                adxRibBtnAbout.ImageList = smallImgList;//16px
                adxRibBtnAbout.Image = 0;
                adxRibBtnAddVideoConf.ImageList = imgList;//32px
                adxRibBtnAddVideoConf.Image = 2;
                adxCmdBarBtnAbout.ImageList = smallImgList;
                adxCmdBarBtnAbout.Image = 0;
                adxCmdBarBtnConfiguration.ImageList = smallImgList;//16px
                adxCmdBarBtnConfiguration.Image = 1;
               
            }
            catch (Exception ex)
            {
                BusinessLogic.Debug.DebugMessage(2, "Error in AddinModule_OnRibbonBeforeCreate in AddinModule " + ex.Message);
            }
        }

        /// <summary>
        /// Runs the call path for the active inspector's appointment under a wait cursor. Windows
        /// authentication sets the co-space id and reserves the URI. Identity-server mode branches
        /// on the token state. Other modes try AutoAuthenticate with the stored login. The finally
        /// block releases the COM objects, forces a collection and restores the cursor.
        /// </summary>
        private void CheckVQURLAvailable()
        {

            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            Outlook.Inspector objInspector = null;
            Outlook.AppointmentItem currentAppointment = null;

            // Creates the shared APIManager on first use and reuses it afterwards.
            if (Globals.APIManagerObj == null)
                Globals.APIManagerObj = new APIManager();

            objInspector = Globals.objOutlook.ActiveInspector();
            currentAppointment = objInspector.CurrentItem as Outlook.AppointmentItem;

            VCManager objCallManager = new VCManager();
            try
            {
                if (IsUseWindowsAuthentication())
                {
                    new ConfigManager().SetCoSpaceId();
                    objCallManager.AddUriReservation();
                    SetButtonsAfterUriReservation();
                }
                else
                {
                    {
                        VCJsonConfig objjsonconfig = new VCJsonConfig();
                        VCLoginEntites loginpayload = objjsonconfig.GetUserConfig();
                        bool isLogin = false;
                        if (Globals.LoggedInMode == Authenticationtype.IdentityServer)
                        {
                            string checkaccesstokenexpiration = CheckAccessTokenExpiration();
                            //access token type
                            if (checkaccesstokenexpiration == "valid")
                            {
                                objCallManager.AddUriReservation();
                                SetButtonsAfterUriReservation();
                            }
                            else if ((checkaccesstokenexpiration == "Expired"))
                            {
                                // Not awaited; the refresh finishes after this method has returned
                                // and cleaned up.
                                UpdateAccessTokenWhenExpiredAsync(currentAppointment);
                            }
                            else
                            {
                                objCallManager.ShowConfigForm(true);
                            }
                        }
                        else
                        {

                            // AutoAuthenticate runs before loginpayload is checked, so it is
                            // attempted even when no user configuration was loaded.
                            isLogin = objCallManager.AutoAuthenticate();
                            if (loginpayload == null || isLogin == false)
                            {
                                // The form opens only when either configuration object is missing.
                                // With both loaded, a failed login ends here without a dialog.
                                if (Globals.SystemConfigObj == null || Globals.ConfigObj == null)
                                {
                                    objCallManager.ShowConfigForm(true);
                                }
                            }
                            else
                            {
                                objCallManager.AddUriReservation();
                                SetButtonsAfterUriReservation();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BusinessLogic.Debug.DebugMessage(2, "Error in adxRibBtnAddVideoConf_OnClick in AddinModule " + ex.Message);
            }
            finally
            {
                if (currentAppointment != null && Marshal.IsComObject(currentAppointment))
                    Marshal.ReleaseComObject(currentAppointment);
                if (objInspector != null && Marshal.IsComObject(objInspector))
                    Marshal.ReleaseComObject(objInspector);
                // Forces a collection after the explicit releases so any remaining
                // runtime-callable wrappers are finalized promptly.
                GC.Collect();
                System.Windows.Forms.Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// When the manifest is null, only an error box is shown and neither target opens.
        /// Mandatory or Optional mode with a newer version goes to NewVersionProcess. Every other
        /// case opens the configuration form or the call path, depending on isConfigForm.
        /// Exceptions are logged, not rethrown.
        /// </summary>
        private async Task CheckforUpgrade(bool isConfigForm)
        {
            try
            {
                if (Globals.Manifest != null)
                {
                    if (Globals.Manifest.UpgradModeEnum == Upgradetype.Mandatory || Globals.Manifest.UpgradModeEnum == Upgradetype.Optional)
                    {
                        BusinessLogic.Debug.DebugMessage(3, "Upgrade Mode:" + Globals.Manifest.UpgradModeEnum.ToString());
                        if (new Utils().CheckforNewVersion())
                        {
                            await NewVersionProcess(Globals.Manifest.UpgradModeEnum, isConfigForm);
                        }
                        else
                        {
                            if (isConfigForm)
                            {
                                //Opent the configuration form
                                ShowConfigForm();
                            }
                            else
                            {
                                CheckVQURLAvailable();
                            }
                        }
                    }
                    else
                    {
                        if (isConfigForm)
                        {
                            //Opent the configuration form
                            ShowConfigForm();
                        }
                        else
                        {
                            CheckVQURLAvailable();
                        }
                    }
                }
                else
                {
                    MessageBox.Show(UpgradeMessages.ManifestError, UpgradeMessages.UpgradeTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
            catch (Exception ex)
            {
                BusinessLogic.Debug.DebugMessage(2, "Error in CheckforUpgrade in AddinModule " + ex.Message);
            }
        }
        /// <summary>
        /// Shared by the upgrade paths; it opens the non-forced configuration form and clears
        /// ShowUpdatepopUp.
        /// </summary>
        private void ShowConfigForm()
        {
            VCManager objCallManager = new VCManager();
            objCallManager.ShowConfigForm(false);
            Globals.ShowUpdatepopUp = false;
        }
        /// <summary>
        /// On OK: download with a progress window, check the file's MD5 against the manifest hash,
        /// then run the installer on a match or delete the file on a mismatch. On Cancel: Optional
        /// mode continues to the original target after a notice; Mandatory mode shows the exit
        /// message and opens nothing. After an accepted upgrade, the original target is not opened
        /// either.
        /// </summary>
        private async Task NewVersionProcess(Upgradetype upgradeMode, bool isconfigForm)
        {
            try
            {
                MessageBoxButtons buttons = MessageBoxButtons.OKCancel;

                // Message reads NewVersionMessage, a space, the manifest version, " . ", then the
                // extension text.
                var result = MessageBox.Show(UpgradeMessages.NewVersionMessage + " "
                    + Globals.Manifest.Version + " . "
                    + UpgradeMessages.NewVersionMessageExtention,
                    UpgradeMessages.UpgradeTitle,
                    buttons, MessageBoxIcon.Exclamation);

                if (result == DialogResult.OK)
                {
                    DownloadProgress downloadProgress = new DownloadProgress();
                    downloadProgress.Show();
                    Utils objUtils = new Utils();
                    BusinessLogic.Debug.DebugMessage(3, "Upgrade Accepted");
                    string fileLocation = await new APIManager().DowloadNewVersionFile(Globals.Manifest.FileLocation, downloadProgress);
                    // The progress window is closed whether or not the download returned a path.
                    downloadProgress.Close();
                    if (!String.IsNullOrEmpty(fileLocation))
                    {
                        // MD5CheckSum compares the downloaded file with the manifest hash; true
                        // means they match.
                        bool isNotModified = objUtils.MD5CheckSum(Globals.Manifest.Hash, fileLocation);
                        if (isNotModified)
                        {
                            BusinessLogic.Debug.DebugMessage(3, "MSI has not changed");
                            objUtils.RunInstaller(fileLocation);

                        }
                        else
                        {
                            BusinessLogic.Debug.DebugMessage(2, "MSI has modified");
                            MessageBox.Show(UpgradeMessages.HashError, UpgradeMessages.UpgradeTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                            if (File.Exists(fileLocation))
                            {
                                // The mismatched file is deleted so it is not left on disk.
                                File.Delete(fileLocation);
                            }
                        }

                    }
                    else
                    {
                         BusinessLogic.Debug.DebugMessage(2, "Error in downloading MSI");
                        MessageBox.Show(UpgradeMessages.MsiDownloadError, UpgradeMessages.UpgradeTitle, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    }
                }
                else
                {
                    if (upgradeMode == Upgradetype.Optional)
                    {
                        BusinessLogic.Debug.DebugMessage(3, "Upgrade Rejected");
                        var cancelResult = MessageBox.Show(UpgradeMessages.UpgradeCancelMessage,
                       UpgradeMessages.UpgradeTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                        if (cancelResult == DialogResult.OK)
                        {
                            //Open the configuration form or The call form
                            if (isconfigForm)
                            {
                                ShowConfigForm();
                            }
                            else
                            {
                                CheckVQURLAvailable();
                            }
                        }
                    }
                    else
                    {
                        // Mandatory mode declined: the cancel text gets ExitMessage appended, and
                        // neither the form nor the call path opens.
                        BusinessLogic.Debug.DebugMessage(3, "Upgrade Mode:Mandatory Upgrade Rejected");
                        var cancelResult = MessageBox.Show(UpgradeMessages.UpgradeCancelMessage + UpgradeMessages.ExitMessage,
                       UpgradeMessages.UpgradeTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
            }
            catch (Exception ex)
            {
                BusinessLogic.Debug.DebugMessage(2, "Error in newVersionProcess in AddinModule " + ex.Message);
            }

        }

        /// <summary>
        /// Disposing the container also disposes every designer component that was created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the explorer tab on TabMail with a group holding Configuration and About. Builds
        /// the inspector tab on TabAppointment with a group after GroupActions holding the Add
        /// button. Sets up the command bar and its buttons, marking them Temporary so Office does
        /// not keep them between sessions. Wires the click, NewInspector, startup and
        /// ribbon-before-create handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
            this.adxRibTabExpl = new ADXRibbonTab(this.components);
            this.adxRibGrpMain = new ADXRibbonGroup(this.components);
            this.adxRibBtnConfiguration = new ADXRibbonButton(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.adxRibBtnAbout = new ADXRibbonButton(this.components);
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.adxRbnTabInsp = new ADXRibbonTab(this.components);
            this.adxRibGrpInsp = new ADXRibbonGroup(this.components);
            this.adxRibBtnAddVideoConf = new ADXRibbonButton(this.components);
            this.adxOutlookEvents = new ADXOutlookAppEvents(this.components);
            this.adxOlExplCmdBarVQ = new ADXOlExplorerCommandBar(this.components);
            this.adxCmdBarBtnConfiguration = new ADXCommandBarButton(this.components);
            this.adxCmdBarBtnAbout = new ADXCommandBarButton(this.components);
            // 
            // adxRibTabExpl
            // 
            this.adxRibTabExpl.Caption = "Video Conference ";
            this.adxRibTabExpl.Controls.Add(this.adxRibGrpMain);
            this.adxRibTabExpl.Id = "adxRibbonTab_6d76c66ae99841f3a4ed2f859d2fd732";
            this.adxRibTabExpl.IdMso = "TabMail";
            this.adxRibTabExpl.Ribbons = ADXRibbons.msrOutlookExplorer;
            // 
            // adxRibGrpMain
            // 
            this.adxRibGrpMain.Caption = "AM Scheduler Plugin";
            this.adxRibGrpMain.Controls.Add(this.adxRibBtnConfiguration);
            this.adxRibGrpMain.Controls.Add(this.adxRibBtnAbout);
            this.adxRibGrpMain.Id = "adxRibbonGroup_e7df3fc249474d108b4d09e716856b3f";
            this.adxRibGrpMain.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibGrpMain.Ribbons = ADXRibbons.msrOutlookExplorer;
            // 
            // adxRibBtnConfiguration
            // 
            this.adxRibBtnConfiguration.Caption = "Configuration";
            this.adxRibBtnConfiguration.Id = "adxRibbonButton_148204c20fb94a4f84fb783ece44dbfc";
            this.adxRibBtnConfiguration.Image = 5;
            this.adxRibBtnConfiguration.ImageList = this.imageList1;
            this.adxRibBtnConfiguration.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibBtnConfiguration.Ribbons = ADXRibbons.msrOutlookExplorer;
            this.adxRibBtnConfiguration.Size = ADXRibbonXControlSize.Large;
            this.adxRibBtnConfiguration.OnClick += new ADXRibbonOnAction_EventHandler(this.adxRibBtnConfiguration_OnClick);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "1400252167_Cinema.png");
            this.imageList1.Images.SetKeyName(1, "1400252254_004.png");
            this.imageList1.Images.SetKeyName(2, "1400252262_user_delete.png");
            this.imageList1.Images.SetKeyName(3, "1400252381_advancedsettings.png");
            this.imageList1.Images.SetKeyName(4, "1400252391_Retweet.png");
            this.imageList1.Images.SetKeyName(5, "VQ_logo_blue_square-32x32.png");
            // 
            // adxRibBtnAbout
            // 
            this.adxRibBtnAbout.Caption = "About";
            this.adxRibBtnAbout.Id = "adxRibbonButton_6036a08ff6f14e4587a2a5d104b0da5d";
            this.adxRibBtnAbout.Image = 0;
            this.adxRibBtnAbout.ImageList = this.imageList2;
            this.adxRibBtnAbout.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibBtnAbout.Ribbons = ADXRibbons.msrOutlookExplorer;
            this.adxRibBtnAbout.OnClick += new ADXRibbonOnAction_EventHandler(this.adxRibBtnAbout_OnClick);
            // 
            // imageList2
            // 
            this.imageList2.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList2.ImageStream")));
            this.imageList2.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList2.Images.SetKeyName(0, "1400252350_Information.png");
            this.imageList2.Images.SetKeyName(1, "1403623377_advancedsettings.png");
            this.imageList2.Images.SetKeyName(2, "1403624097_gtk-refresh.png");
            this.imageList2.Images.SetKeyName(3, "1403624250_Wrench.png");
            this.imageList2.Images.SetKeyName(4, "VQ_logo_blue_square-16x16.png");
            // 
            // adxRbnTabInsp
            // 
            this.adxRbnTabInsp.Caption = "Video Conference ";
            this.adxRbnTabInsp.Controls.Add(this.adxRibGrpInsp);
            this.adxRbnTabInsp.Id = "adxRibbonTab_65041e4f9299469d8993a1b2acceaf7d";
            this.adxRbnTabInsp.IdMso = "TabAppointment";
            this.adxRbnTabInsp.Ribbons = ADXRibbons.msrOutlookAppointment;
            // 
            // adxRibGrpInsp
            // 
            this.adxRibGrpInsp.Caption = "Video Conference ";
            this.adxRibGrpInsp.Controls.Add(this.adxRibBtnAddVideoConf);
            this.adxRibGrpInsp.Id = "adxRibbonGroup_93987eba8fe89fe48329e3452fe84193336";
            this.adxRibGrpInsp.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibGrpInsp.InsertAfterIdMso = "GroupActions";
            this.adxRibGrpInsp.Ribbons = ADXRibbons.msrOutlookAppointment;
            // 
            // adxRibBtnAddVideoConf
            // 
            this.adxRibBtnAddVideoConf.Caption = "Add/Update Call Details";
            this.adxRibBtnAddVideoConf.Id = "adxRibbonButton_aa2b487d90774f49b5654bf19244ab07";
            this.adxRibBtnAddVideoConf.Image = 0;
            this.adxRibBtnAddVideoConf.ImageList = this.imageList1;
            this.adxRibBtnAddVideoConf.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxRibBtnAddVideoConf.Ribbons = ADXRibbons.msrOutlookAppointment;
            this.adxRibBtnAddVideoConf.Size = ADXRibbonXControlSize.Large;
            this.adxRibBtnAddVideoConf.OnClick += new ADXRibbonOnAction_EventHandler(this.adxRibBtnAddVideoConf_OnClick);
            // 
            // adxOutlookEvents
            // 
            this.adxOutlookEvents.NewInspector += new ADXOlInspector_EventHandler(this.adxOutlookEvents_NewInspector);
            // 
            // adxOlExplCmdBarVQ
            // 
            this.adxOlExplCmdBarVQ.CommandBarName = "adxOlExplCmdBarVQ";
            this.adxOlExplCmdBarVQ.CommandBarTag = "e5951bb4-5338-44b8-a2e2-481fcab51795";
            this.adxOlExplCmdBarVQ.Controls.Add(this.adxCmdBarBtnConfiguration);
            this.adxOlExplCmdBarVQ.Controls.Add(this.adxCmdBarBtnAbout);
            this.adxOlExplCmdBarVQ.Temporary = true;
            this.adxOlExplCmdBarVQ.UpdateCounter = 10;
            // 
            // adxCmdBarBtnConfiguration
            // 
            this.adxCmdBarBtnConfiguration.Caption = "Configuration";
            this.adxCmdBarBtnConfiguration.ControlTag = "01cc04c6-bb00-4efa-9a5b-5bc5c19adbbe";
            this.adxCmdBarBtnConfiguration.Image = 4;
            this.adxCmdBarBtnConfiguration.ImageList = this.imageList2;
            this.adxCmdBarBtnConfiguration.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxCmdBarBtnConfiguration.Style = ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.adxCmdBarBtnConfiguration.Temporary = true;
            this.adxCmdBarBtnConfiguration.UpdateCounter = 9;
            this.adxCmdBarBtnConfiguration.Click += new ADXClick_EventHandler(this.adxCmdBarBtnConfiguration_Click);
            // 
            // adxCmdBarBtnAbout
            // 
            this.adxCmdBarBtnAbout.Caption = "About";
            this.adxCmdBarBtnAbout.ControlTag = "07a618ec-b015-48aa-89e9-1453e1ae0fa6";
            this.adxCmdBarBtnAbout.Image = 0;
            this.adxCmdBarBtnAbout.ImageList = this.imageList2;
            this.adxCmdBarBtnAbout.ImageTransparentColor = System.Drawing.Color.Transparent;
            this.adxCmdBarBtnAbout.Style = ADXMsoButtonStyle.adxMsoButtonIconAndCaption;
            this.adxCmdBarBtnAbout.Temporary = true;
            this.adxCmdBarBtnAbout.UpdateCounter = 7;
            this.adxCmdBarBtnAbout.Click += new ADXClick_EventHandler(this.adxCmdBarBtnAbout_Click);
            // 
            // AddinModule
            // 
            this.AddinName = "VideoConferenceAddin";
            this.SupportedApps = ADXOfficeHostApp.ohaOutlook;
            this.AddinInitialize += new ADXEvents_EventHandler(this.AddinModule_AddinInitialize);
            this.AddinStartupComplete += new ADXEvents_EventHandler(this.AddinModule_AddinStartupComplete);
            this.OnRibbonBeforeCreate += new ADXRibbonBeforeCreate_EventHandler(this.AddinModule_OnRibbonBeforeCreate);
        }
    }
}
