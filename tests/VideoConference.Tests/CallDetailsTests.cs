/*
 * Exercises the appointment ribbon's Add Video Call button under each sign-in route: a stored
 * single-sign-on result, an expired token that must be refreshed, no login at all, a legacy
 * username and password, and Windows authentication. Each test writes the system config, server
 * settings or logins first and only then calls StartOutlook, because loading the add-in reads the
 * system config. It then opens an appointment organized by the current user, clicks the single
 * ribbon button, and checks the body against CallDetails or checks the messages and windows shown.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AddinExpress.MSO;
using Newtonsoft.Json.Linq;
using OutlookStandIn;
using VideoConferenceAddin;
using Xunit;

namespace VideoConference.Tests
{
    public class CallDetailsTests : AddinTest
    {
        /// <summary>
        /// Success tests use Contains, so other text around these lines in the body does not fail
        /// them.
        /// </summary>
        const string CallDetails = "Video address: alex.room@video.example.com\r\nCall ID: 100200300\r\nPasscode: 4711";

        /// <summary>
        /// The organizer name is the user name StartOutlook gives every Outlook, so the appointment
        /// ribbon has one group with one button; Single().Single() throws if it shows none or more.
        /// </summary>
        static AppointmentInspector ClickAddCallDetails(OutlookApplication outlook)
        {
            AppointmentInspector inspector = outlook.OpenAppointment("Alex Example");
            outlook.Click(outlook.Ribbon(ADXRibbons.msrOutlookAppointment).Single().Single());
            return inspector;
        }

        /// <summary>Signed in by single sign-on earlier: the handler's result and the co-space id.</summary>
        void SignInBySingleSignOn()
        {
            // The co-space id has to be in the logins file before the handler runs, because the
            // handler merges its result over the keys already there.
            SaveLogins(new JObject { ["CoSpaceId"] = "cs-100" });
            RunHandler("http://localhost:" + ServerSettings["IdentityAuthorityPort"]);
        }

        [Fact]
        public void ValidTokenPutsTheCallDetailsIntoTheAppointment()
        {
            SystemConfig();
            SignInBySingleSignOn();
            OutlookApplication outlook = StartOutlook();

            AppointmentInspector inspector = ClickAddCallDetails(outlook);

            // The body is read right after the click with no WaitFor, unlike the refresh case, and
            // the Temp folder under the add-in's data must be left empty.
            Assert.Contains(CallDetails, inspector.Item.Body);
            Assert.Empty(System.IO.Directory.GetFiles(System.IO.Path.Combine(AppData, "Temp")));
        }

        [Fact]
        public void ExpiredTokenIsRefreshedFirst()
        {
            SystemConfig();
            SignInBySingleSignOn();
            JObject logins = Logins;
            JObject result = Decrypt((string)logins["LoginResult"]);
            string oldToken = (string)result["AccessToken"];
            // Puts the stored expiry five minutes in the past and re-encrypts the result while
            // keeping the old token, so a different token afterwards shows that a refresh
            // happened.
            result["AccessTokenExpiration"] = DateTime.Now.AddMinutes(-5).ToString();
            logins["LoginResult"] = Encrypt(result);
            SaveLogins(logins);
            OutlookApplication outlook = StartOutlook();

            AppointmentInspector inspector = ClickAddCallDetails(outlook);
            // The refresh path fills the body after the click returns, so the message loop runs
            // until the body is no longer empty.
            WaitFor(() => inspector.Item.Body != "");

            Assert.Contains(CallDetails, inspector.Item.Body);
            JObject refreshed = Decrypt((string)Logins["LoginResult"]);
            Assert.NotEqual(oldToken, (string)refreshed["AccessToken"]);
            Assert.True(DateTime.Parse((string)refreshed["AccessTokenExpiration"]) > DateTime.Now);
        }

        [Fact]
        public void NoTokenAsksForTheConfiguration()
        {
            SystemConfig();
            // Legacy mode with no logins file leaves the add-in with no token or password to use.
            ChangeServer(s => s["Manifest"]["AuthenticationMode"] = "AuthenticationMode.Legacy");
            OutlookApplication outlook = StartOutlook();

            AppointmentInspector inspector = ClickAddCallDetails(outlook);

            // Exactly one message box is shown, the Configuration window opens, and the body stays
            // empty.
            Assert.Equal(new[] { "Please add the config information before you execute the process" }, Messages);
            Assert.NotNull(OpenForm<Configuration>());
            Assert.Equal("", inspector.Item.Body);
        }

        [Fact]
        public void LegacySignInIsRenewedWithTheSavedPassword()
        {
            SystemConfig();
            ChangeServer(s => s["Manifest"]["AuthenticationMode"] = "AuthenticationMode.Legacy");
            OutlookApplication outlook = StartOutlook();
            // A legacy sign-in through the Configuration window stores the username and encrypted
            // password that the later click reuses.
            Configuration configuration = OpenConfiguration(outlook);
            Find<TextBox>(configuration, "txtusername").Text = "alex";
            Find<TextBox>(configuration, "txtpassword").Text = "Secret-1";
            Find<Button>(configuration, "btnLogin").PerformClick();
            configuration.Close();

            AppointmentInspector inspector = ClickAddCallDetails(outlook);

            Assert.Contains(CallDetails, inspector.Item.Body);
        }

        [Fact]
        public void WindowsAuthenticationReadsTheCoSpaceFromTheServer()
        {
            // Both the config and the server enable Windows authentication and nothing is saved
            // beforehand, so the co-space id in the logins file afterwards was read from the
            // server during the click.
            SystemConfig(c => c["UseWindowsAuthentication"] = true);
            ChangeServer(s => s["WindowsAuthentication"] = true);
            OutlookApplication outlook = StartOutlook();

            AppointmentInspector inspector = ClickAddCallDetails(outlook);

            Assert.Contains(CallDetails, inspector.Item.Body);
            Assert.Equal("cs-100", (string)Logins["CoSpaceId"]);
        }
    }
}
