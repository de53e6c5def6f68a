/*
 * Drives the Configuration window in both of its modes. In legacy mode a test types a username and
 * password, clicks Login, reads the error label and then checks what the logins file holds. In
 * single-sign-on mode the window starts the browser flow and closes itself once the handler has
 * stored a result; when it is opened again it shows the user, refreshing an expired token first.
 * Logout and the fallbacks for a missing, unreachable or auto-mode authority are covered as well.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AddinExpress.MSO;
using Newtonsoft.Json.Linq;
using OutlookStandIn;
using VideoConferenceAddin;
using Xunit;

namespace VideoConference.Tests
{
    public class ConfigurationTests : AddinTest
    {
        /// <summary>
        /// Writes the system config with the optional change, switches the server manifest to
        /// legacy, opens the window and submits the credentials, then returns the label text, which
        /// reports success, failure or nothing.
        /// </summary>
        static string LegacyLogin(string user, string password, Action<JObject> config = null)
        {
            SystemConfig(config);
            ChangeServer(s => s["Manifest"]["AuthenticationMode"] = "AuthenticationMode.Legacy");
            Configuration configuration = OpenConfiguration(StartOutlook());
            Find<TextBox>(configuration, "txtusername").Text = user;
            Find<TextBox>(configuration, "txtpassword").Text = password;
            Find<Button>(configuration, "btnLogin").PerformClick();
            return Find<Label>(configuration, "lblError").Text;
        }

        [Fact]
        public void LegacySignInSavesTheLogin()
        {
            Assert.Equal("You have successfully logged in", LegacyLogin("alex", "Secret-1"));

            JObject logins = Logins;
            Assert.Equal("alex", (string)logins["UserName"]);
            // The password is saved encrypted with the add-in's own EnDecrypt, so it is decrypted
            // before comparing.
            Assert.Equal("Secret-1", new VideoConferenceAddin.BusinessLogic.EnDecrypt().Decrypt((string)logins["Password"]));
            // The config gives the address with no scheme, as localhost:port, yet the saved URL
            // starts with https.
            Assert.Equal("https://localhost:" + ServerSettings["ConferenceManagerPort"], (string)logins["URL"]);
            Assert.Equal("1", (string)logins["Revision"]);
            Assert.Equal("cs-100", (string)logins["CoSpaceId"]);
        }

        [Fact]
        public void LegacySignInReachesAPlainHttpAddressOverHttps()
        {
            string port = (string)ServerSettings["ConferenceManagerPort"];
            // An explicit http address in the config is also saved with https.
            Assert.Equal("You have successfully logged in", LegacyLogin("alex", "Secret-1", c => c["ConferenceManagerUri"] = "http://localhost:" + port));
            Assert.Equal("https://localhost:" + port, (string)Logins["URL"]);
        }

        [Fact]
        public void LegacySignInRefusesWrongOrMissingCredentials()
        {
            Assert.Equal("Login failed.", LegacyLogin("alex", "wrong"));
            // A failed login writes no logins file at all.
            Assert.False(File.Exists(LoginsFile));

            // With an empty password nothing is sent: the label stays empty and a message box asks
            // for both fields.
            Assert.Equal("", LegacyLogin("alex", ""));
            Assert.Equal(new[] { "Please enter a username and password." }, Messages);
        }

        [Fact]
        public void SingleSignOnThroughTheHandlerThenShowsTheUserAndLogsOut()
        {
            SystemConfig();
            // A three-second token lifetime lets the sleep below expire the token; the lifetime is
            // raised to an hour before reopening so that the refreshed token stays valid.
            ChangeServer(s => s["AccessTokenLifetimeSeconds"] = 3);
            OutlookApplication outlook = StartOutlook();
            Configuration configuration = OpenConfiguration(outlook);
            Assert.Equal("Please check your browser to continue login", Find<Label>(configuration, "lblSSOLoginInfo").Text);

            // The window closes itself when sign-in completes, and then the logins file is polled
            // for both its existence and the co-space id.
            WaitFor(() => configuration.IsDisposed);
            WaitFor(() => File.Exists(LoginsFile) && (string)Logins["CoSpaceId"] == "cs-100");
            Assert.Equal("Alex Example", (string)Logins["UserName"]);

            // The access token has expired when the window opens again: the server answers
            // Unauthorized and the token is refreshed before the user is shown.
            Thread.Sleep(3000);
            ChangeServer(s => s["AccessTokenLifetimeSeconds"] = 3600);
            string token = (string)Decrypt((string)Logins["LoginResult"])["AccessToken"];
            configuration = OpenConfiguration(outlook);
            Label info = Find<Label>(configuration, "lblSSOLoginInfo");
            WaitFor(() => info.Text.StartsWith("You are logged in as"));
            Assert.Equal("You are logged in as : Alex Example" + Environment.NewLine + "Default Space: Alex's Room", info.Text);
            Assert.NotEqual(token, (string)Decrypt((string)Logins["LoginResult"])["AccessToken"]);

            // Yes confirms the logout prompt, and logging out closes the window and deletes the
            // logins file.
            Answers.Enqueue(DialogResult.Yes);
            Find<Button>(configuration, "btnLogout").PerformClick();
            Assert.Equal(new[] { "Do you want to logout?", "You are successfully logged out" }, Messages);
            Assert.True(configuration.IsDisposed);
            Assert.False(File.Exists(LoginsFile));
        }

        [Fact]
        public void SingleSignOnInAutoModeOrWithoutAnAuthority()
        {
            // With an empty authority address the label starts with the parameter name instead of
            // starting the browser sign-in.
            SystemConfig(c => c["IdentityAuthorityUri"] = "");
            Configuration configuration = OpenConfiguration(StartOutlook());
            Assert.StartsWith("IdentityAuthorityUri parameter", Find<Label>(configuration, "lblSSOLoginInfo").Text);
            configuration.Close();

            // Auto mode: no Logout while the browser sign-in is pending.
            SystemConfig();
            ChangeServer(s => s["Manifest"]["AuthenticationMode"] = "AuthenticationMode.Auto");
            configuration = OpenConfiguration(StartOutlook());
            Assert.Equal("Please check your browser to continue login", Find<Label>(configuration, "lblSSOLoginInfo").Text);
            Assert.False(Find<Button>(configuration, "btnLogout").Visible);
            WaitFor(() => configuration.IsDisposed);

            // The auto-mode sign-in above saved logins, so they are removed here; the server is
            // still in auto mode, and with an authority nothing answers on, the window falls back
            // to the legacy username and password fields.
            File.Delete(LoginsFile);
            SystemConfig(c => c["IdentityAuthorityUri"] = "http://localhost:9");
            configuration = OpenConfiguration(StartOutlook());
            Assert.False(Find<Panel>(configuration, "pnlSsoLogin").Visible);
            Assert.True(Find<TextBox>(configuration, "txtusername").Visible);
        }
    }
}
