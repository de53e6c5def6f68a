/*
 * Runs the add-in's login and configuration dialog: it reads the stored login file through
 * VCJsonConfig, decrypts it, and picks a layout from Globals.Manifest.AuthModeEnum. Legacy mode
 * hides the SSO panel so the username, password and URL fields behind it can be used, and
 * btnLogin_Click sends them through APIManager. IdentityServer and Auto modes keep the SSO panel
 * on top. They either check the stored session (GetUserInfoAndUpdateLabelTxtAsync, refreshing an
 * expired token) or start VQCallbackHandler.exe and let timerForCheckLogin poll the stored file
 * until a token or error shows up. The constructor always runs InitializeComponent, then the
 * logout path or ProcessConfiguration, then ChangeUIAccordingToDPI. HideUrl and the DPI helpers
 * share isDpiLayoutChanged so pixel offsets are added to the controls only once.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using VideoConferenceAddin.BusinessLogic;
using VideoConferenceAddin.VCEntites;
using Newtonsoft.Json;
using VideoConferencePlugin.Models;
using VideoConferencePlugin.BusinessLogic;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Drawing;
using Debug = VideoConferenceAddin.BusinessLogic.Debug;

namespace VideoConferenceAddin
{
    public partial class Configuration : Form
    {
        /// <summary>
        /// Used only by SetCofigDetails to decrypt the stored password; the other methods create
        /// their own EnDecrypt instances.
        /// </summary>
        EnDecrypt ObjEnDecrypt = new EnDecrypt();
        /// <summary>
        /// Shared reader for the stored login file, used by SetCofigDetails, SetUrl and
        /// GetUserInfoAndUpdateLabelTxtAsync; several methods declare a local with the same name
        /// that hides this field.
        /// </summary>
        VCJsonConfig ObjJsonConfig = new VCJsonConfig();
        /// <summary>
        /// Starts false so the first ChangeUIAccordingToDPI call runs; it becomes true for any DPI
        /// other than 100 and then blocks both HideUrl and later DPI passes.
        /// </summary>
        bool isDpiLayoutChanged = false;
        /// <summary>
        /// Configuration form
        /// </summary>
        /// <param name="isLoggedOut">If user is logging out</param>
        public Configuration(bool isLoggedOut = false)
        {
          
            // An exception anywhere in setup is logged at level 2 and the form is still created,
            // possibly with only part of its layout applied.
            try
            {
                // Must come first, because every branch below reads or changes designer-created
                // controls.
                InitializeComponent();
                // The logout path skips ProcessConfiguration: LogoutAndUIUpdate deletes the stored
                // user info and turns btnClose into "Login again", and pressing that button runs
                // ProcessConfiguration(false) later.
                if (isLoggedOut == true)
                {
                    pnlSsoLogin.Visible = true;
                    lblSSOLoginInfo.Visible = true;
                    LogoutAndUIUpdate();
                }
                else
                {
                    
                        // A stored non-empty access token makes the SSO modes check the existing
                        // session; without one they start a fresh browser login.
                        if (CheckAccessTokenIsThere())
                        {
                            ProcessConfiguration(true);
                        }
                        else
                        {
                            ProcessConfiguration(false);
                        }
                   
                   
                }
                // Runs after ProcessConfiguration, so HideUrl has already moved controls while
                // isDpiLayoutChanged is still false, and the DPI helpers then build on those moved
                // positions.
                ChangeUIAccordingToDPI();
            }
            catch (Exception ex)
            {
                // The message names the constructor; the exception text is kept but its stack is
                // not.
                Debug.DebugMessage(2, "Error in Configuration in Configuration " + ex.Message);
            }
        }
        /// <summary>
        /// Check access token is persist in the json file or not
        /// </summary>
        bool CheckAccessTokenIsThere()
        {
            // Stays false unless every step below succeeds, so a missing file, a missing result or
            // any failure all read as "no token".
            bool isToken = false;
            try
            {
                // A fresh VCJsonConfig local; it hides the class field of the same name for the
                // rest of this method.
                VCJsonConfig ObjJsonConfig = new VCJsonConfig();
                VCLoginEntites loginFile = ObjJsonConfig.GetUserConfig();
                if (loginFile != null)
                {
                    EnDecrypt enDecrypt = new EnDecrypt();
                    // The login result is kept encrypted in the file and must be decrypted to JSON
                    // text before it can be read.
                    if (loginFile.LoginResult != null)
                    {
                        string loginResultJson = enDecrypt.Decrypt(loginFile.LoginResult);
                        if (loginResultJson != null)
                        {
                            LoginResult loginResultObj = JsonConvert.DeserializeObject<LoginResult>(loginResultJson);
                            if (loginResultObj != null)
                            {
                                string accessToken = loginResultObj.AccessToken;
                                // Only presence is tested, not expiry; an expired token still
                                // returns true, and GetUserInfoAndUpdateLabelTxtAsync handles the
                                // refresh on an "Unauthorized" result.
                                if (!string.IsNullOrEmpty(accessToken))
                                {
                                    isToken = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Decryption or JSON errors end up here, so a corrupt login file acts like an
                // absent token.
                Debug.DebugMessage(2, "Error in AddinModule_CheckAccessTokenIsThere " + ex.Message);
            }

            return isToken;
        }
        /// <summary>
        ///  Process configuration form when loading corresponding to the authentication mode
        /// </summary>
        /// <param name="isAccessToken">If access token already present in the json file</param>
       
        private void ProcessConfiguration(bool isAccessToken)
        {
            try
            {
                // Focus goes to the username box, which is what the user sees first when Legacy
                // mode hides the SSO panel.
                this.ActiveControl = txtusername;
                // Loads the config before Globals.Manifest and Globals.SystemConfigObj are read
                // below.
                Globals.GetConfigDetails();
                DPIScaling.SetDPIScaling(this);
                // The spinner fills the SSO panel while the outcome is decided; each branch that
                // reaches a final message hides it again.
                picLoader.Visible = true;
                // BringToFront puts it over the label and buttons that share pnlSsoLogin.
                picLoader.BringToFront();
                // Fills the text boxes from the stored file first, so SetUrl below only supplies a
                // URL when the file had none.
                SetCofigDetails();
                if (Globals.Manifest.AuthModeEnum == Authenticationtype.IdentityServer)
                {
                    //SSO login
                    Debug.DebugMessage(3, "ProcessConfiguration AuthenticationMode " + Globals.Manifest.AuthenticationMode);
                    // An empty value and the literal placeholder text both count as "not
                    // configured" and lead to the Emptyurl message.
                    if (!string.IsNullOrEmpty(Globals.SystemConfigObj.IdentityAuthorityUri) && Globals.SystemConfigObj.IdentityAuthorityUri != "Enter Identity Authority uri")
                    {
                        pnlSsoLogin.Visible = true;
                        lblSSOLoginInfo.Visible = true;

                        // With a stored token the session is checked and the user's details shown;
                        // without one the external callback handler is started for a browser
                        // login.
                        if (isAccessToken)
                        {
                            CheckConnectionToSystemAndUpdateUIAsync();
                        }
                        else
                        {
                            StartCallBackHandler();

                        }
                    }
                    else
                    {
                        // No login is tried here: the panel shows only the Emptyurl message and a
                        // Close button.
                        pnlSsoLogin.Visible = true;
                        lblSSOLoginInfo.Visible = true;
                        picLoader.Visible = false;
                        btnClose.Visible = true;
                        lblSSOLoginInfo.Text = SSOLoginMessages.Emptyurl;
                        Debug.DebugMessage(2, "IdentityAuthorityUri parameter not set");

                    }

                }
                else if (Globals.Manifest.AuthModeEnum == Authenticationtype.Legacy)
                {
                    // Hiding pnlSsoLogin, which the designer places over the whole login group,
                    // uncovers the username, password and URL fields.
                    Debug.DebugMessage(3, "ProcessConfiguration AuthenticationMode " + Globals.Manifest.AuthenticationMode);
                    btnLogout.Visible = false;
                    pnlSsoLogin.Visible = false;
                    lblSSOLoginInfo.Visible = false;
                }
                else if (Globals.Manifest.AuthModeEnum == Authenticationtype.Auto)
                {
                    // Auto mode runs the SSO path without checking IdentityAuthorityUri, and
                    // passes true so a network issue or login error hides the panel and falls back
                    // to the legacy fields.
                    pnlSsoLogin.Visible = true;
                    lblSSOLoginInfo.Visible = true;
                    Debug.DebugMessage(3, "ProcessConfiguration AuthenticationMode " + Globals.Manifest.AuthenticationMode);
                    if (isAccessToken)
                    {
                        CheckConnectionToSystemAndUpdateUIAsync(true);
                    }
                    else
                    {
                        StartCallBackHandler(true);

                    }
                    // Logout is offered only for a stored token; a pending browser login keeps it
                    // hidden, as StartCallBackHandler left it.
                    btnLogout.Visible = isAccessToken;
                }
                else
                {
                    // An unrecognised mode is reported both in the panel and in a message box;
                    // only Close is offered.
                    pnlSsoLogin.Visible = true;
                    lblSSOLoginInfo.Visible = true;
                    picLoader.Visible = false;
                    btnClose.Visible = true;
                    lblSSOLoginInfo.Text = "Authentication method cannot be recognized";
                    MessageBox.Show("Authentication method cannot be recognized", "Configuration Information", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // SetUrl must run before HideUrl: HideUrl hides the URL row only when the box
                // already holds text, and SetUrl may be what puts it there.
                SetUrl();
                HideUrl();

             
            }
            catch (Exception ex)
            {
                // Any failure leaves the form as far as it got, for example with picLoader still
                // spinning.
                Debug.DebugMessage(2, "Error in ProcessConfiguration: Configuration " + ex.Message);
            }
        }
        /// <summary>
        /// Change error label messsage until action made in a text box
        /// </summary>
        private void txtusername_TextChanged(object sender, EventArgs e)
        {

            // Typing in any of the three boxes clears the last login or error message; the URL and
            // password handlers do the same.
            lblError.Text = string.Empty;
        }
        /// <summary>
        /// Validate url and call login method
        /// </summary>
        private void btnLogin_Click(object sender, EventArgs e)
        {

            // Both fields must be non-empty; the URL is not checked here, and a bad one shows up
            // only through the exception path.
            if (string.IsNullOrEmpty(txtusername.Text) || string.IsNullOrEmpty(txtpassword.Text))
            {

                MessageBox.Show("Please enter a username and password.", "Login");

            }
            else
            {
                try
                {
                    // The finally block restores the cursor on every path, including exceptions.
                    Cursor.Current = Cursors.WaitCursor;
                    // Reloads globals and system config on every click, so SetUrltoGlobal sees the
                    // current Globals.SystemConfigObj.
                    Globals.LoadGlobals();
                    Globals.LoadSystemConfig();
                    // The trimmed text is stored whichever URL source SetUrltoGlobal picks.
                    Globals.TextboxURL = txturl.Text.Trim();
                    SetUrltoGlobal();
                    // A new APIManager replaces the global one on each attempt, and the rest of
                    // the add-in uses it from then on.
                    Globals.APIManagerObj = new APIManager();
                    Globals.APIManagerObj.Login(txtusername.Text, txtpassword.Text, true);
                    // Shows the outcome from Globals.LoginStatus as it stands after Login returns.
                    SetLogInStatus();
                }
                catch (Exception ex)
                {
                    // Every exception, whatever its cause, is shown to the user as "invalid URL"
                    // in red.
                    Debug.DebugMessage(2, "Error in Save config data  in Configuration " + ex.Message);
                    lblError.Text = "invalid URL";
                    lblError.ForeColor = Color.Red;
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }
        }
        /// <summary>
        /// Change error message until action made in the text box
        /// </summary>
        private void txturl_TextChanged(object sender, EventArgs e)
        {
            lblError.Text = string.Empty;
        }
        /// <summary>
        /// Change error message until action made in the text box
        /// </summary>
        private void txtpassword_TextChanged(object sender, EventArgs e)
        {
            lblError.Text = string.Empty;
        }
        /// <summary>
        /// When pop up load check for win authentication and hide or show label and text box
        /// </summary>
        private void Configuration_Load(object sender, EventArgs e)
        {
            // Windows authentication hides the whole login group and narrows the form to 350
            // pixels; when there is no system config or no Windows authentication,
            // UseNonWinAuthForm sets the width instead.
            if (Globals.SystemConfigObj != null)
            {
                if (Globals.SystemConfigObj.UseWindowsAuthentication)
                {
                    grplogin.Visible = false;
                    this.Width = 350;
                }
                else
                {
                    UseNonWinAuthForm();
                }
            }
            else
            {
                UseNonWinAuthForm();
            }
        }
      /// <summary>
      /// Show textboxes of username and password when win auth is not available
      /// </summary>
        private void UseNonWinAuthForm()
        {
            try
            {
                // The config is reloaded, then Globals.formWidth is applied only when positive;
                // zero or a negative value keeps the current width.
                Globals.GetConfigDetails();
                if (Globals.formWidth > 0)
                    this.Width = Globals.formWidth;

            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in UseNonWinAuthForm in Configuration " + ex.Message);
            }
        }
        /// <summary>
        /// Close configuration form
        /// </summary>
        private void btncancel_Click(object sender, EventArgs e)
        {
            try
            {
                // Close runs first and the flag is set after it; Configuration_FormClosed sets the
                // same flag as well.
                this.Close();
                Globals.ShowUpdatepopUp = true;
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in btncancel_Click in Configuration " + ex.Message);
            }
        }
        /// <summary>
        /// Set showupdatepopUp value when closing form
        /// </summary>
        private void Configuration_FormClosed(object sender, FormClosedEventArgs e)
        {
            // This catches every way the form closes, including the title bar, btnLogout, the
            // timer and btnClose, so the flag is always set.
            Globals.ShowUpdatepopUp = true;
        }

        /// <summary>
        /// Set values in the textboxes while loading configuration
        /// </summary>
        void SetCofigDetails()
        {
            try
            {

                // The password is filled only when a username is stored; a stored password is
                // decrypted and an empty one clears the box.
                VCLoginEntites loginFile = ObjJsonConfig.GetUserConfig();
                if (loginFile != null)
                {
                    if (loginFile.UserName != null)
                    {
                        txtusername.Text = loginFile.UserName;
                        if (!string.IsNullOrEmpty(loginFile.Password))
                            txtpassword.Text = ObjEnDecrypt.Decrypt(loginFile.Password);
                        else
                            txtpassword.Text = "";
                    }
                    // A stored non-empty URL is placed in the box; an empty one leaves the box as
                    // it was.
                    if (!string.IsNullOrEmpty(loginFile.URL))
                    {
                        txturl.Text = loginFile.URL;
                        Debug.DebugMessage(3, "URL is " + loginFile.URL);
                    }

                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in SetCofigDetails in Configuration " + ex.Message);
            }

        }
        /// <summary>
        /// Set configmanager url in the textbox.This value will be get if user has not logged in earlier
        /// </summary>
        void SetUrl()
        {
            try
            {
                // The admin-configured ConferenceManagerUri is used only when the stored file is
                // missing or has no URL, so a stored URL always takes precedence.
                if (Globals.SystemConfigObj != null)
                {
                    if (!string.IsNullOrEmpty(Globals.SystemConfigObj.ConferenceManagerUri))
                    {
                        // The file is read again here instead of reusing what SetCofigDetails
                        // read.
                        VCLoginEntites loginFile = ObjJsonConfig.GetUserConfig();
                        if (loginFile == null || string.IsNullOrEmpty(loginFile.URL))
                        {
                            txturl.Text = Globals.SystemConfigObj.ConferenceManagerUri;
                            Debug.DebugMessage(3, "URL is " + Globals.SystemConfigObj.ConferenceManagerUri);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in SetUrl in Configuration " + ex.Message);
            }
        }
        /// <summary>
        /// If Admin has configured url then hide url textbox and resize the form
        /// </summary>
        private void HideUrl()
        {
            // Without a system config the URL box stays visible even when it holds text. Once the
            // DPI layout is made (see ChangeUIAccordingToDPI), the sizes set below would undo it.
            if (Globals.SystemConfigObj == null || isDpiLayoutChanged)
                return;

            // Any URL text, stored or admin-configured, hides the URL row and closes the gap. With
            // designer values, lblError Y = 58 + 21 + 12 = 91, and both buttons Y = 91 + 18 + 6 =
            // 115.
            if (!string.IsNullOrEmpty(txturl.Text))
            {
                txturl.Hide();
                lblurl.Hide();
                lblError.Location = new Point(lblError.Location.X, txtpassword.Location.Y + txturl.Height + 12);
                btncancel.Location = new Point(btncancel.Location.X, lblError.Location.Y+lblError.Height+6);
                btnLogin.Location = new Point(btnLogin.Location.X, lblError.Location.Y+ lblError.Height + 6);
                // The form and group heights are set to fixed values, not offsets, so they also
                // replace any earlier resizing.
                this.Height = 260;
                grplogin.Height = 150;
            }

        }
        /// <summary>
        /// Set log-in status if log-in is successful  from API Manager
        /// </summary>
        private void SetLogInStatus()
        {
           
            // Globals.LoginStatus is read here but set elsewhere, so this must run after
            // APIManager.Login returns.
            if (Globals.LoginStatus)
            {
                lblError.Text = "You have successfully logged in";
                lblError.ForeColor = Color.Green;
                // The config is reloaded only after a successful login.
                Globals.GetConfigDetails();
            }
            else
            {
                lblError.Text = "Login failed.";
                lblError.ForeColor = Color.Red;
            }

            
        }
        /// <summary>
        /// While logging in set url (either from textbox or systemconfighobj)
        /// </summary>

        void SetUrltoGlobal()
        {
            try
            {
                // When a system config exists, its ConferenceManagerUri becomes Globals.URL and
                // the text box is ignored, even if that URI is empty.
                if (Globals.SystemConfigObj != null)
                {
                    Globals.GetConfigDetails();
                    Globals.URL = Globals.SystemConfigObj.ConferenceManagerUri;
                }
                else
                    Globals.URL = txturl.Text.Trim();
            }
            catch (Exception)
            {
                // Rethrows so btnLogin_Click's catch can report the failure as an invalid URL.
                throw;
            }
        }
       
        /// <summary>
        /// Change the UI accprding to dpi
        /// </summary>
        private void ChangeUIAccordingToDPI()
        {
            try
            {
                // The offsets are added to the controls' current places, so they are added once.
                if (isDpiLayoutChanged)
                    return;
                // Any DPI other than 100 sets the flag, even a value with no helper below such as
                // 175, and that value also turns HideUrl off.
                isDpiLayoutChanged = Globals.DPI != 100;
                // The positions are captured before any change, so each helper computes from the
                // same starting points whether or not HideUrl moved the buttons.
                int currentUNX = txtusername.Location.X;
                int currentXBtnLogin = btnLogin.Location.X;
                int currentUNY = txtusername.Location.Y;
                int currentPWY = txtpassword.Location.Y;
                int currentUrlY = txturl.Location.Y;
                int btnY = btncancel.Location.Y;
                // Exact equality is used, so only 125, 150, 200 and 250 get adjustments, and at
                // most one of these separate checks can match.
                if (Globals.DPI == 125)
                {
                    UpdateUIForDPI125(currentUNX, currentXBtnLogin, currentUNY, currentPWY, currentUrlY, btnY);
                }
                if (Globals.DPI == 150)
                {
                    UpdateUIForDpi150(currentUNX, currentXBtnLogin, currentUNY, currentPWY, currentUrlY, btnY);
                }
                if (Globals.DPI == 200)
                {
                    UpdateUIForDpi200(currentUNX, currentXBtnLogin, currentUNY, currentPWY, currentUrlY, btnY);
                }
                if (Globals.DPI == 250)
                {
                    UpdateUIForDpi250(currentUNX, currentXBtnLogin, currentUNY, currentPWY, currentUrlY, btnY);
                }
            }
            catch (Exception ex)
            {
                // The whole exception is logged here, not only its message as in the other
                // handlers.
                Debug.DebugMessage(2, "Error while changing UI according to Dpi ex - " + ex);
            }

        }
      
        /// <summary>
        /// Makes changes related to UI according to dpi =125
        /// </summary>
        /// <param name="currentUNX">current user named textboxes x coordinate</param>
        /// <param name="currentXBtnLogin">current Login  button  x coordinate</param>
        /// <param name="currentUNY">current user Name textbox y coordinate</param>
        /// <param name="currentPWY">current password textbox y coordinate</param>
        /// <param name="currentUrlY">current url textboxes y coordinate</param>
        /// <param name="btnY">current close  button  y coordinate</param>
        private void UpdateUIForDPI125(int currentUNX, int currentXBtnLogin, int currentUNY, int currentPWY, int currentUrlY, int btnY)
        {
            try
            {
                // Everything moves 20 pixels right. With designer values the text boxes go from X
                // 84 to 104, Login from 301 to 321, and Cancel is placed at 104 + 130 = 234.
                int newXCoordinateUn = currentUNX + 20;
                int newXCoordinateLogin = currentXBtnLogin + 20;
                txtusername.Location = new Point(newXCoordinateUn, currentUNY);
                txtpassword.Location = new Point(newXCoordinateUn, currentPWY);
                txturl.Location = new Point(newXCoordinateUn, currentUrlY);
                btncancel.Location = new Point(newXCoordinateUn + 130, btnY);
                btnLogin.Location = new Point(newXCoordinateLogin, btnY);
                lblError.Location = new Point(newXCoordinateUn, lblError.Location.Y);
                // The SSO panel items get small tweaks: a taller label moved 5 up, Logout 10 up
                // and 5 taller, and Close 10 wider and 10 lower.
                lblSSOLoginInfo.Height = lblSSOLoginInfo.Height + 10;
                lblSSOLoginInfo.Location = new Point(lblSSOLoginInfo.Location.X, lblSSOLoginInfo.Location.Y - 5);
                btnLogout.Location = new Point(btnLogout.Location.X, btnLogout.Location.Y - 10);
                btnLogout.Height = btnLogout.Height + 5;
                btnClose.Width = btnClose.Width + 10;
                btnClose.Location = new Point(btnClose.Location.X, btnClose.Location.Y + 10);
            }
            catch (Exception exc)
            {
                // A failure midway leaves the controls moved so far; the flag is already set, so
                // no further pass is made.
                Debug.DebugMessage(2, "Error while updating configuration UI according to Dpi=125 ex - " + exc.Message);
            }
        }
       /// <summary>
       /// Makes changes related to UI according to dpi =150
       /// </summary>
       /// <param name="currentUNX">current user named textboxes x coordinate</param>
       /// <param name="currentXBtnLogin">current Login  button  x coordinate</param>
       /// <param name="currentUNY">current user Name textbox y coordinate</param>
       /// <param name="currentPWY">current password textbox y coordinate</param>
       /// <param name="currentUrlY">current url textboxes y coordinate</param>
       /// <param name="btnY">current close  button  y coordinate</param>
        private void UpdateUIForDpi150(int currentUNX, int currentXBtnLogin, int currentUNY, int currentPWY, int currentUrlY, int btnY)
        {
            try
            {
                
                // The group grows 40 by 100 and the form 50 by 60. Because pnlSsoLogin is anchored
                // on all four sides, growing the group also stretches the SSO panel.
                grplogin.Width = grplogin.Width + 40;
                grplogin.Height = grplogin.Height + 100;
                this.Width = this.Size.Width + 50;
                this.Height = this.Size.Height + 60;
                // The fields move 30 right, for example X 84 to 114, and the Login button from 301
                // to 331.
                int newXCoordinateUn = currentUNX + 30;
                int newXCoordinateLogin = currentXBtnLogin + 30;
                // Without a hidden URL row the buttons sit 20 lower, for example Y 140 to 160.
                int newYButton = btnY + 20;             
                // The error label goes just under the URL box, which only moves sideways here, so
                // Y = 91 + 21 + 5 = 117 with designer values.
                lblError.Location = new Point(newXCoordinateUn, txturl.Location.Y + txturl.Height + 5);
                lblError.Height = lblError.Height + 5;
                // A filled URL box means HideUrl hid that row. The group and form then lose the
                // row's height, lblError takes the URL box's place, and the buttons follow: 115 -
                // 21 + 23 = 117.
                if (!string.IsNullOrWhiteSpace(txturl.Text))
                {
                    grplogin.Height = grplogin.Height - txturl.Height + 20;
                    this.Height = this.Size.Height - txturl.Height + 30;
                    lblError.Location = new Point(newXCoordinateUn, txturl.Location.Y);
                    newYButton = btnY - txturl.Height + lblError.Height;
                }
                txtusername.Location = new Point(newXCoordinateUn, currentUNY);
                txtpassword.Location = new Point(newXCoordinateUn, currentPWY);
                txturl.Location = new Point(newXCoordinateUn, currentUrlY);
                btncancel.Height = btncancel.Height + 5;
                // Cancel is placed 140 to the right of the fields and 5 below Login.
                btncancel.Location = new Point(newXCoordinateUn + 140, newYButton + 5);
                btnLogin.Height = btnLogin.Height + 5;
                btnLogin.Location = new Point(newXCoordinateLogin, newYButton);
                lblSSOLoginInfo.Location = new Point(lblSSOLoginInfo.Location.X, lblSSOLoginInfo.Location.Y);
                lblSSOLoginInfo.Height = lblSSOLoginInfo.Height + 60;
                btnClose.Location = new Point(btnClose.Location.X, btnClose.Location.Y + 70);
                btnClose.Height = btnClose.Height + 3;
                // btnLogout is anchored top and bottom, so the panel's growth from the group
                // resize already stretched it. This subtraction pulls it back, for example 100 -
                // 78 = 22 pixels net taller when the URL row is shown.
                btnLogout.Height = btnLogout.Height - 78;
                btnLogout.Location= new Point(btnLogout.Location.X, btnLogout.Location.Y + 8);
                btnClose.Width = btnClose.Width + 25;
                // Only the small loader is moved down; picLoader still fills the panel at this
                // DPI.
                loaderOfConfig.Location = new Point(loaderOfConfig.Location.X, loaderOfConfig.Location.Y + 20);
            }
            catch (Exception exc)
            {
                Debug.DebugMessage(2, "Error while updating configuration UI according to Dpi=150 ex - " + exc.Message);
            }
        }
        /// <summary>
        /// Makes changes related to UI according to dpi =200
        /// </summary>
        /// <param name="currentUNX">current user named textboxes x coordinate</param>
        /// <param name="currentXBtnLogin">current Login  button  x coordinate</param>
        /// <param name="currentUNY">current user Name textbox y coordinate</param>
        /// <param name="currentPWY">current password textbox y coordinate</param>
        /// <param name="currentUrlY">current url textboxes y coordinate</param>
        /// <param name="btnY">current close  button  y coordinate</param>
        private void UpdateUIForDpi200(int currentUNX, int currentXBtnLogin, int currentUNY, int currentPWY, int currentUrlY, int btnY)
        {
            try
            {
                
                // The group widens by 350 and the form by 360 further down, while the text boxes
                // get a fixed width of 590.
                grplogin.Width =grplogin.Width + 350;
                int newXCoordinateUn = 0;
                int newXCoordinateLogin = 0;
                // A visible, empty URL row needs more height (100 and 110) and a 60-pixel shift; a
                // hidden row uses 90, 100 and 50.
                if (string.IsNullOrWhiteSpace(txturl.Text))
                {
                    
                    grplogin.Height = grplogin.Height + 100;
                    this.Height = this.Size.Height + 110;
                    newXCoordinateUn = currentUNX + 60;
                    newXCoordinateLogin = currentXBtnLogin + 60;
                  
                }
                else {
                   
                    grplogin.Height = grplogin.Height + 90;
                    this.Height = this.Size.Height + 100;
                    newXCoordinateUn = currentUNX + 50;
                    newXCoordinateLogin = currentXBtnLogin + 50;
                }
               
                this.Width = this.Size.Width + 360;
                // The default button row is 60 below its old Y; the hidden-URL branch replaces
                // this value.
                int newYButton = btnY + 60;              
               
                // Together with the line after next, the error label grows 15 pixels taller and 80
                // wider to fit the larger font.
                lblError.Height = lblError.Height + 10;
                lblError.Width = lblError.Width + 80;
                lblError.Height = lblError.Height + 5;
                txturl.Width = 590;
                if (string.IsNullOrWhiteSpace(txturl.Text))
                {
                    // With an empty URL the URL row moves to the top and the credentials drop
                    // below it: URL Y 91 - 45 = 46, username 26 + 65 = 91, password 58 + 75 = 133,
                    // and error 46 + 21 + 108 = 175.
                    txturl.Location = new Point(newXCoordinateUn, currentUrlY -45);
                    lblurl.Location = new Point(lblurl.Location.X, lblurl.Location.Y- 43);
                    lblError.Location = new Point(newXCoordinateUn,txturl.Location.Y +txturl.Height+  108);
                    txtusername.Location = new Point(newXCoordinateUn, currentUNY+65);
                    txtpassword.Location = new Point(newXCoordinateUn, currentPWY+75);
                    lblPassword.Location = new Point(lblPassword.Location.X, currentPWY+75);
                    lblUserName.Location = new Point(lblUserName.Location.X, lblUserName.Location.Y+63);
                }
                else {
                    // With a hidden URL row the rows move 20 to 35 down, and the group and form
                    // lose the URL height.
                    txturl.Location = new Point(newXCoordinateUn, currentUrlY+20);
                    lblurl.Location = new Point(lblurl.Location.X, lblurl.Location.Y + 20);
                    lblError.Location = new Point(newXCoordinateUn, txturl.Location.Y + txturl.Height+5);
                    grplogin.Height = grplogin.Height - txturl.Height+30;
                    this.Height = this.Size.Height - txturl.Height+50;
                    // The password box has not moved yet, so the error label is placed from its
                    // old spot: 58 + 21 + 50 = 129.
                    lblError.Location = new Point(newXCoordinateUn, txtpassword.Location.Y + txtpassword.Height+50);
                    // The buttons are computed from the taller error label, for example 115 - 21 +
                    // 33 + 20 = 147, and then placed 30 lower at 177.
                    newYButton = btnY - txturl.Height + lblError.Height+20;
                    txtusername.Location = new Point(newXCoordinateUn, currentUNY+20);
                    txtpassword.Location = new Point(newXCoordinateUn, currentPWY+35);
                    lblPassword.Location = new Point(lblPassword.Location.X, currentPWY+35);
                    lblUserName.Location = new Point(lblUserName.Location.X, lblUserName.Location.Y+20); 
                }
                txtusername.Width = 590;
                txtpassword.Width = 590;
                
                btncancel.Height = btncancel.Height + 8;
                btnLogin.Height = btnLogin.Height + 8;
                // With an empty URL row, for example, Cancel goes to 84 + 60 + 420 = 564 and Login
                // to 301 + 60 + 299 = 660.
                btncancel.Location = new Point(newXCoordinateUn + 420, newYButton + 30);
                btnLogin.Location = new Point(newXCoordinateLogin + 299, newYButton + 30);
                // The Font(string, float) constructor gives a regular style, so the label loses
                // its designer bold while growing to 11 points.
                lblSSOLoginInfo.Font = new Font(lblSSOLoginInfo.Font.Name, 11F);
                lblSSOLoginInfo.Width = lblSSOLoginInfo.Width + 200;
                lblSSOLoginInfo.Location = new Point(lblSSOLoginInfo.Location.X - 200, lblSSOLoginInfo.Location.Y - 40);
                lblSSOLoginInfo.Height = lblSSOLoginInfo.Height + 150;
                btnClose.Location = new Point(btnClose.Location.X+ 160, btnClose.Location.Y + 90);
                btnClose.Height = btnClose.Height + 10;
                btnLogout.Height = btnLogout.Height - 70;
                btnLogout.Width = btnLogout.Width + 20;
                // The same anchoring stretch applies to btnLogout here; it is moved 230 left into
                // the widened panel.
                btnLogout.Location = new Point(btnLogout.Location.X-230, btnLogout.Location.Y + 50);
                btnClose.Width = btnClose.Width + 65;
                loaderOfConfig.Location = new Point(loaderOfConfig.Location.X + 185, loaderOfConfig.Location.Y + 30);
                // The panel is widened on top of what its anchoring already gave it, so the moved
                // SSO controls stay inside it.
                pnlSsoLogin.Width = pnlSsoLogin.Width + 200;
                // Undocking makes picLoader a fixed 55 by 50 spinner at a set point, the same size
                // as loaderOfConfig, instead of filling the enlarged panel.
                picLoader.Dock = DockStyle.None;
                picLoader.Location = new Point(350, 120);
                picLoader.Size = new Size(55, 50);
                picLoader.SizeMode = PictureBoxSizeMode.CenterImage;
            }
            catch (Exception exc)
            {
                Debug.DebugMessage(2, "Error while updating configuration UI according to Dpi=200 ex - " + exc.Message);
            }
        }
        /// <summary>
        /// Makes changes related to UI according to dpi =250
        /// </summary>
        /// <param name="currentUNX">current user named textboxes x coordinate</param>
        /// <param name="currentXBtnLogin">current Login  button  x coordinate</param>
        /// <param name="currentUNY">current user Name textbox y coordinate</param>
        /// <param name="currentPWY">current password textbox y coordinate</param>
        /// <param name="currentUrlY">current url textboxes y coordinate</param>
        /// <param name="btnY">current close  button  y coordinate</param>

        private void UpdateUIForDpi250(int currentUNX, int currentXBtnLogin, int currentUNY, int currentPWY, int currentUrlY, int btnY)
        {
            try
            {
                // The group grows 450 by 120 and the form 460 by 150, the largest growth of the
                // four helpers.
                grplogin.Width = grplogin.Width + 450;
                grplogin.Height = grplogin.Height + 120;
                this.Width = this.Size.Width + 460;
                this.Height = this.Size.Height + 150;
                // The offset is 50, and the text boxes get 30 more below, so they start at 84 + 80
                // = 164.
                int newXCoordinateUn = currentUNX + 50;
                int newXCoordinateLogin = currentXBtnLogin + 50;
                int newYButton = btnY + 60;
                lblError.Height = lblError.Height + 30;
                lblError.Width = lblError.Width + 160;
                txturl.Width = 660;
                // The URL row moves up to Y 46 when empty (error at 46 + 21 + 104 = 171) and to Y
                // 61 when filled; the filled case is repositioned again just below.
                if (string.IsNullOrWhiteSpace(txturl.Text))
                {
                    txturl.Location = new Point(newXCoordinateUn + 30, currentUrlY - 45);
                    lblurl.Location = new Point(lblurl.Location.X, lblurl.Location.Y - 43);
                    lblError.Location = new Point(newXCoordinateUn + 30, txturl.Location.Y + txturl.Height + 104);
                }
                else {
                    txturl.Location = new Point(newXCoordinateUn + 30, currentUrlY - 30);
                    lblurl.Location = new Point(lblurl.Location.X, lblurl.Location.Y - 20);
                    lblError.Location = new Point(newXCoordinateUn + 30, txturl.Location.Y + txturl.Height+ 55);
                } 
                // This repeats the test above with the opposite sense, for the hidden URL row. The
                // error label uses the password box's old Y, 58 + 21 + 60 = 139, and the buttons
                // use 115 - 21 + 48 + 20 = 162.
                if (!string.IsNullOrWhiteSpace(txturl.Text))
                {
                    grplogin.Height = grplogin.Height - txturl.Height+30;
                    this.Height = this.Size.Height - txturl.Height+50;
                    lblError.Location = new Point(newXCoordinateUn+25, txtpassword.Location.Y + txtpassword.Height+ 60);
                    newYButton = btnY - txturl.Height + lblError.Height+ 20;
                    txtusername.Location = new Point(newXCoordinateUn + 30, currentUNY + 30);
                    txtpassword.Location = new Point(newXCoordinateUn + 30, currentPWY +50);
                    lblPassword.Location = new Point(lblPassword.Location.X, currentPWY +50);
                    lblUserName.Location = new Point(lblUserName.Location.X, lblUserName.Location.Y + 30);
                }
                else
                {
                    // With an empty URL row the credentials drop below it: username 26 + 72 = 98
                    // and password 58 + 90 = 148.
                    txtusername.Location = new Point(newXCoordinateUn + 30, currentUNY + 72);
                    txtpassword.Location = new Point(newXCoordinateUn + 30, currentPWY +90);
                    lblPassword.Location = new Point(lblPassword.Location.X, currentPWY +90);
                    lblUserName.Location = new Point(lblUserName.Location.X, lblUserName.Location.Y +67);
                }
                txtusername.Width = 660;
                txtpassword.Width = 660;

                // Both buttons become 85 by 48 from the designer's 75 by 23.
                btncancel.Size = new Size(btncancel.Width+10, btncancel.Height+25);
                btnLogin.Size = new Size(btnLogin.Width + 10, btnLogin.Height + 25);
                // Cancel sits 485 and Login 390 to the right of their computed X values, which
                // keeps Login to the right of Cancel.
                btncancel.Location = new Point(newXCoordinateUn + 485, newYButton + 30);
                btnLogin.Location = new Point(newXCoordinateLogin + 390, newYButton + 30);
                lblSSOLoginInfo.Font = new Font(lblSSOLoginInfo.Font.Name, 11F);
                lblSSOLoginInfo.Width = lblSSOLoginInfo.Width + 300;
                lblSSOLoginInfo.Location = new Point(lblSSOLoginInfo.Location.X - 250, lblSSOLoginInfo.Location.Y - 10);
                lblSSOLoginInfo.Height = lblSSOLoginInfo.Height + 160;
                btnClose.Location = new Point(btnClose.Location.X + 195, btnClose.Location.Y + 130);
                btnClose.Height = btnClose.Height + 10;
                btnLogout.Height = btnLogout.Height - 85;
                btnLogout.Width = btnLogout.Width + 40;
                btnLogout.Location = new Point(btnLogout.Location.X - 250, btnLogout.Location.Y + 80);
                btnClose.Width = btnClose.Width + 65;
                loaderOfConfig.Location = new Point(loaderOfConfig.Location.X + 225, loaderOfConfig.Location.Y + 80);
                pnlSsoLogin.Width = pnlSsoLogin.Width + 200;
                picLoader.Dock = DockStyle.None;
                // The same undocked spinner as at 200 DPI, placed 50 pixels further right for the
                // wider panel.
                picLoader.Location = new Point(400, 120);
                picLoader.Size = new Size(55, 50);
                picLoader.SizeMode = PictureBoxSizeMode.CenterImage;

            }
            catch (Exception exc)
            {
                Debug.DebugMessage(2, "Error while updating configuration UI according to Dpi=250 ex - " + exc.Message);
            }
        } 
       /// <summary>
       /// Logout the user from viewing and deleting validate json
       /// </summary>
        private void btnLogout_Click(object sender, EventArgs e)
        {
            try
            {
                // Choosing No leaves everything as it was.
                DialogResult result = MessageBox.Show("Do you want to logout?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    VCJsonConfig ObjJsonConfig = new VCJsonConfig();
                    // Only the stored user info is deleted and the form closed;
                    // Globals.LoginStatus and Globals.LoggedInMode are not changed here.
                    ObjJsonConfig.DeleteUserInfo();
                    MessageBox.Show("You are successfully logged out", "Confirmation", MessageBoxButtons.OK, MessageBoxIcon.Information);
                  
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error while logged out in btnLogout_Click - " + ex.Message);
            }
        }
        /// <summary>
        /// UI of modal will be changed if logged out is failed  
        /// </summary>
        private void LogoutAndUIUpdate()
        {
            try
            {
                // The first line hides the spinner. The stored user info is then deleted, the
                // credential message shown, and btnClose relabelled so btnClose_Click can tell it
                // apart from a plain Close by its text.
                picLoader.Visible = false;
                VCJsonConfig ObjJsonConfig = new VCJsonConfig();
                ObjJsonConfig.DeleteUserInfo();
                lblSSOLoginInfo.Text = SSOLoginMessages.CredentialIsssue;
                btnClose.Visible = true;
                btnClose.Text = "Login again";
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in LogoutAndUIUpdate():Configuration - " + ex.Message);
            }
        }
        /// <summary>
        /// A timer  which will be check for access token in the validate json to go forward in configuration
        /// </summary>
        private async void timerForCheckLogin_Tick(object sender, EventArgs e)
        {
            try
            {
                // The stored file is re-read on every tick. The designer sets no Interval, so the
                // WinForms default of 100 ms applies.
                LoginResult loginresult = GetLoginResults();
                // A missing file or result, or a result with neither token nor error, leaves the
                // timer running and polling continues.
                if (loginresult != null)
                {
                    // A token written by the callback handler finishes the login: the co-space id
                    // step is awaited, then the form closes and the mode is recorded.
                    if (!string.IsNullOrWhiteSpace(loginresult.AccessToken))
                    {
                        // Stop the timer first so no further tick reads the login result while the
                        // co-space id is saved or after the form is gone.
                        timerForCheckLogin.Stop();
                        IdentityModelHandler identityManager = new IdentityModelHandler();                       
                        await identityManager.CheckConnectionAndSaveCoSpaceIdForSSO();
                        // Close returns normally, so the line after it still runs once the form is
                        // closing.
                        Close();
                        Globals.LoggedInMode = Authenticationtype.IdentityServer;
                    }
                    else if (!string.IsNullOrWhiteSpace(loginresult.Error))
                    {
                        // Any error makes Close available and labels it so btnClose_Click simply
                        // closes the form.
                        btnClose.Visible = true;
                        btnClose.Text = "Close";
                        // An exact match on this string marks a network failure: the loader is
                        // hidden, NetworkIssue shown and the stored info deleted.
                        if (loginresult.Error == "Connection Issue")
                        {
                            loaderOfConfig.Visible = false;
                            loaderOfConfig.SendToBack();
                            Debug.DebugMessage(2, "Network issue when connecting to the system");
                            lblSSOLoginInfo.Text = SSOLoginMessages.NetworkIssue;
                            VCJsonConfig ObjJsonConfig = new VCJsonConfig();                          
                            ObjJsonConfig.DeleteUserInfo();                           
                        }
                        else
                        {
                            // In Auto mode any other error keeps the stored info and hides the SSO
                            // panel, so the legacy fields take over.
                            if (Globals.Manifest.AuthModeEnum == Authenticationtype.Auto)
                            {
                                btnLogout.Visible = false;
                                pnlSsoLogin.Visible = false;
                                lblSSOLoginInfo.Visible = false;
                            }
                            else
                            {
                                // Other modes show the returned error text as it is and delete the
                                // stored info.
                                lblSSOLoginInfo.Text = loginresult.Error;
                                VCJsonConfig ObjJsonConfig = new VCJsonConfig();
                                ObjJsonConfig.DeleteUserInfo();
                            }
                        }
                            // A single error ends polling; a new login needs the form reopened or
                            // the button pressed.
                            timerForCheckLogin.Stop();
                        
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception here is logged but does not stop the timer, so the next tick tries
                // again.
                Debug.DebugMessage(2, "Error in timerForCheckLogin_Tick in Configuration " + ex.Message);
            }
        }
        /// <summary>
        /// Form will be closed when click close button and process of configuration will be run after validate json when close button pressed with login again text
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            try
            {
                // The button's text is the switch: "Close" closes the form, and any other text,
                // which here means "Login again" from LogoutAndUIUpdate, restarts the flow.
                if (btnClose.Text == "Close")
                {
                    Close();
                }
                else
                {
                    // False forces the browser login path in the SSO modes even if a token exists.
                    ProcessConfiguration(false);
                    // The DPI helpers add offsets to the controls' current positions and sizes;
                    // ChangeUIAccordingToDPI adds them only once for this form.
                    ChangeUIAccordingToDPI();
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in btnClose_Click in Configuration " + ex.Message);
            }
        }

       /// <summary>
       /// /Get login results  validate json which will has access token etc
       /// </summary>
        private LoginResult GetLoginResults()
        {
            // Stays null when there is no file, the decrypted text is empty, or any step throws.
            LoginResult loginResultObj = null;
            try
            {
                VCJsonConfig ObjJsonConfig = new VCJsonConfig();
                VCLoginEntites loginFile = ObjJsonConfig.GetUserConfig();
                if (loginFile != null)
                {
                    EnDecrypt enDecrypt = new EnDecrypt();                   
                    // Decryption or JSON errors are caught below, so callers only ever see a
                    // result or null.
                    string loginResultJson = enDecrypt.Decrypt(loginFile.LoginResult);
                    if (!string.IsNullOrEmpty(loginResultJson))
                    {
                       loginResultObj = JsonConvert.DeserializeObject<LoginResult>(loginResultJson);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in GetLoginResults():configuration" + ex.Message);
            }
            return loginResultObj;
        }
        /// <summary>
        /// Get user info data and check for any connectivity issue
        /// </summary>
        private void CheckConnectionToSystemAndUpdateUIAsync(bool isAutoAuth = false)
        {
            try
            {
                // Both the file and the result must exist. If either is missing nothing changes,
                // and the picLoader spinner from ProcessConfiguration stays on screen.
                LoginResult loginResultObj = GetLoginResults();
                VCJsonConfig ObjJsonConfig = new VCJsonConfig();
                VCLoginEntites loginFile = ObjJsonConfig.GetUserConfig();               
            
              
                if (loginFile != null)
                {
                    if (loginResultObj != null)
                    {
                        // This async void call is not awaited; it returns at its first await, so
                        // ProcessConfiguration goes on to SetUrl and HideUrl before the session
                        // check finishes.
                        GetUserInfoAndUpdateLabelTxtAsync(isAutoAuth);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in CheckConnectionToSystem():configuration" + ex.Message);
            }
        }
        /// <summary>
        /// User Info data will be get asynchronously and if unauthorized then access token  will will be get to login
        /// </summary>
        private async void GetUserInfoAndUpdateLabelTxtAsync(bool isAutoAuth)
        {


            try
            {
                IdentityModelHandler identityModelHandler = new IdentityModelHandler();

              // The network check runs on a pool thread while the calling thread waits for its
              // result, so it finishes before this method's first await.
              var isConnectionIssue  = Task.Run(async () => await identityModelHandler.CheckforNetworkIssue()).Result;
                // The non-short-circuit & evaluates both flags. Only Auto mode falls back to the
                // legacy fields on a network issue; other modes continue to the session check.
                if (isConnectionIssue & isAutoAuth)
                {
                    btnLogout.Visible = false;
                    pnlSsoLogin.Visible = false;
                    lblSSOLoginInfo.Visible = false;

                }
                else
                {
               
                    await identityModelHandler.CheckConnectionAndSaveCoSpaceIdForSSO();
                    // The outcome is read as a string property after the await, not as a return
                    // value, and the comparisons below are exact.
                    string result = identityModelHandler.ResultForRetrieveUserData;
               
                    // Read after the await, so it reflects the file as it stands once the
                    // connection check has finished.
                    VCLoginEntites loginFile = ObjJsonConfig.GetUserConfig();
                    // An empty result changes nothing on screen.
                    if (!string.IsNullOrEmpty(result))
                    {
                        if (result == "success")
                        {
                            Globals.LoggedInMode = Authenticationtype.IdentityServer;
                            APIManager apiManager = new APIManager();
                            string cospaceName = apiManager.GetCoSpaceName(loginFile.CoSpaceId);
                            lblSSOLoginInfo.Text = SSOLoginMessages.LoggedInMsg + loginFile.UserName + Environment.NewLine + SSOLoginMessages.DefaultCospaceName + cospaceName;
                            btnLogout.Visible = true;
                            picLoader.Visible = false;

                        }
                        else if (result == "Unauthorized")
                        {
                            if (loginFile != null)
                            {
                                EnDecrypt enDecrypt = new EnDecrypt();
                                string loginResultJson = enDecrypt.Decrypt(loginFile.LoginResult);
                                if (!string.IsNullOrEmpty(loginResultJson))
                                {
                                    LoginResult loginResultObj = JsonConvert.DeserializeObject<LoginResult>(loginResultJson);
                                    DateTime expireTime = Convert.ToDateTime(loginResultObj.AccessTokenExpiration);
                                    if (loginResultObj != null)
                                    {
                                            if (expireTime!= DateTime.MinValue)
                                            {
                                                // Both sides are compared in UTC; ToUniversalTime
                                                // treats a DateTime of unspecified kind as local
                                                // time before converting.
                                                if (Convert.ToDateTime(loginResultObj.AccessTokenExpiration).ToUniversalTime() <= DateTime.UtcNow)
                                                {
                                                // The stored redirect URI and refresh token are used
                                                // to get a new access token, and the result decides
                                                // the UI.
                                                await GetAndSetAccessTokenAsync(loginFile.RedirectUri, loginResultObj.RefreshToken, loginFile, loginResultObj);
                                                }

                                            }

                                    }
                                }
                            }
                        }
                        else if (result == "Connection Issue")
                        {
                            // A network failure hides the loader, shows NetworkIssue and offers
                            // Close; the stored info is kept, unlike in the timer's handling.
                            loaderOfConfig.Visible = false;
                            loaderOfConfig.SendToBack();
                            lblSSOLoginInfo.Text = SSOLoginMessages.NetworkIssue;
                            btnClose.Visible = true;
                            btnClose.Text = "Close";
                            picLoader.Visible = false;
                        }
                        else
                        {
                            // Auto mode falls back to the legacy fields on an unknown result;
                            // other modes leave the panel as it is.
                            if (isAutoAuth)
                            {
                                btnLogout.Visible = false;
                                pnlSsoLogin.Visible = false;
                                lblSSOLoginInfo.Visible = false;
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is shown as a network issue, but no Close button is revealed here.
                loaderOfConfig.Visible = false;
                loaderOfConfig.SendToBack();
                lblSSOLoginInfo.Text = SSOLoginMessages.NetworkIssue;
                Debug.DebugMessage(2, "Error in CheckConnectionToSystem():configuration" + ex.Message);
            }

        }
        /// <summary>
        /// Access Token will be set if unauthorized  and logout method will be evoked if error occurs
        /// </summary>
        private async Task GetAndSetAccessTokenAsync(string redirectUri, string refreshToken, VCLoginEntites loginFile, LoginResult loginResult)
        {
            try
            {
                IdentityModelHandler identityModelHandler = new IdentityModelHandler();
                await identityModelHandler.GetAndSetAccessTokenAsync(redirectUri, refreshToken, loginFile, loginResult);
                // As in the session check, the outcome comes from a string property set by the
                // awaited call.
                string result = identityModelHandler.ResultForAccessTokenUpdate;
                // Success gives the same display as a valid session and also sets
                // Globals.LoginStatus to true.
                if (result == "success")
                {
                    APIManager apiManager = new APIManager();
                    string cospaceName = apiManager.GetCoSpaceName(loginFile.CoSpaceId);
                    lblSSOLoginInfo.Text = SSOLoginMessages.LoggedInMsg + loginFile.UserName + Environment.NewLine + SSOLoginMessages.DefaultCospaceName + cospaceName;
                    btnLogout.Visible = true;
                    picLoader.Visible = false;
                    Globals.LoginStatus = true;
                }
                else
                {
                    // Any other result logs the user out, deletes the stored info and offers
                    // "Login again".
                    LogoutAndUIUpdate();
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in GetAccessToken : in Configuration " + ex.Message);
            }
        }
        /// <summary>
        /// VQCallBackHandler will be run to log in via SSO
        /// </summary>
        private async void StartCallBackHandler(bool isAutoAuth = false)
        {
            try
            {
                // Running copies are stopped first, so only the handler started below is left to
                // write a result.
                KillRunningCallbackHandler();
                // CodeBase is a file URI, and LocalPath turns it into a normal path whose
                // directory holds the handler executable.
                string vqCallBackHandlerLoc = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
                IdentityModelHandler identityModelHandler = new IdentityModelHandler();
                // Like the session check, the calling thread waits here for the network result
                // before any UI change.
                var isConnectionIssue = Task.Run(async () => await identityModelHandler.CheckforNetworkIssue()).Result;
                if (isConnectionIssue && isAutoAuth)
                {
                    btnLogout.Visible = false;
                    pnlSsoLogin.Visible = false;
                    lblSSOLoginInfo.Visible = false;
                }
                else
                {
                    try
                    {
                        // The handler must sit beside the add-in's assembly; if it is missing,
                        // only a message and Close are shown.
                        if (File.Exists(vqCallBackHandlerLoc + "\\VQCallbackHandler.exe"))
                        {
                            Debug.DebugMessage(3, "Run VQCallbackHandler.exe with " + Globals.SystemConfigObj.IdentityAuthorityUri);
                            // String.Join over a single value returns it unchanged, so the
                            // identity authority URI is the whole argument string.
                            Process.Start(Path.Combine(vqCallBackHandlerLoc, "VQCallbackHandler.exe"), String.Join(" ", Globals.SystemConfigObj.IdentityAuthorityUri));
                            // Once the handler is running, the small loader replaces the
                            // full-panel spinner and the timer starts polling the stored file.
                            lblSSOLoginInfo.Text = "Please check your browser to continue login";
                            picLoader.Visible = false;
                            loaderOfConfig.Visible = true;
                            loaderOfConfig.BringToFront();

                            timerForCheckLogin.Start();
                            // Logout and Close are hidden, so the dialog waits for the timer to
                            // report a token or an error.
                            btnLogout.Visible = false;
                            btnClose.Visible = false;
                        }
                        else
                        {
                            lblSSOLoginInfo.Text = "Could not find the setup for processing SSO";
                            picLoader.Visible = false;
                            btnClose.Visible = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A launch failure is only logged; the panel keeps whatever it showed,
                        // such as the spinner.
                        Debug.DebugMessage(2, "Error in StartCallBackHandler : Error start on CallbackHandler:Configuration " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in StartCallBackHandler(): Configuration" + ex.Message);
            }
        }
        /// <summary>
        /// Kill already running callback handler if there is
        /// </summary>
        private void KillRunningCallbackHandler()
        {
            try
            {
                int count = 0;
                // The name is given without ".exe", as GetProcessesByName expects, and every
                // process of that name that the call returns is killed.
                Process[] vqCallBackHandlerProc = Process.GetProcessesByName("VQCallbackHandler");
                foreach (Process CBHProc in vqCallBackHandlerProc)
                {
                    // If one Kill throws, the loop ends in the catch below and later processes are
                    // left running.
                    CBHProc.Kill();
                    count++;
                }
                // The count is logged only when at least one process was killed.
                if (count > 0)
                    Debug.DebugMessage(3, "Killed " + count + " running callback handler process");
            }
            catch (Exception ex)
            {
                Debug.DebugMessage(2, "Error in KillRunningCallbackHandler (Configuration) : " + ex.Message);
            }
        }

    }
}
