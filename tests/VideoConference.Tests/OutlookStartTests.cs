/*
 * Checks what loading the add-in at Outlook start-up does. It applies the system config to the
 * saved logins, sets ribbon and command bar captions, chooses the authentication mode from the
 * server's manifest or a probe, and shows buttons according to the config and the appointment's
 * organizer. Each test prepares files and server settings before StartOutlook, and then inspects
 * the ribbons, Globals.Manifest and the logins file.
 */
using System.IO;
using System.Linq;
using AddinExpress.MSO;
using Newtonsoft.Json.Linq;
using OutlookStandIn;
using VideoConferenceAddin;
using VideoConferenceAddin.BusinessLogic;
using VideoConferencePlugin.Models;
using VideoConferencePlugin.Presentation;
using Xunit;

namespace VideoConference.Tests
{
    public class OutlookStartTests : AddinTest
    {
        /// <summary>
        /// Looks a button up by Id among all of the add-in's ribbon buttons; Single throws if the
        /// id is missing or repeated.
        /// </summary>
        static ADXRibbonButton Button(OutlookApplication outlook, string id)
        {
            return outlook.Addin.ControlsOf<ADXRibbonButton>().Single(b => b.Id == id);
        }

        const string ConfigurationId = "adxRibbonButton_148204c20fb94a4f84fb783ece44dbfc";
        const string AboutId = "adxRibbonButton_6036a08ff6f14e4587a2a5d104b0da5d";
        const string AddCallId = "adxRibbonButton_aa2b487d90774f49b5654bf19244ab07";

        [Fact]
        public void StartUpAppliesTheSystemConfig()
        {
            SaveLogins(new JObject { ["URL"] = "old.example", ["UserName"] = "alex", ["Password"] = "secret", ["Revision"] = "1" });
            // A higher revision with UpdateURL on and SavePassword off: the saved URL is replaced
            // by the config's, the revision is raised, the user name is kept and the password is
            // dropped.
            SystemConfig(c => { c["Revision"] = "2"; c["UpdateURL"] = true; c["SavePassword"] = false; });

            OutlookApplication outlook = StartOutlook();

            JObject logins = Logins;
            Assert.Equal("2", (string)logins["Revision"]);
            Assert.Equal("localhost:" + ServerSettings["ConferenceManagerPort"], (string)logins["URL"]);
            Assert.Equal("alex", (string)logins["UserName"]);
            Assert.Null((string)logins["Password"]);
            Assert.Equal("Video Calls", outlook.Ribbon(ADXRibbons.msrOutlookExplorer).Single().Key.Caption);
            Assert.Equal(new[] { "Configuration", "About" }, outlook.Ribbon(ADXRibbons.msrOutlookExplorer).Single().Select(b => b.Caption));
            Assert.Equal("Add Video Call", Button(outlook, AddCallId).Caption);
            Assert.Equal(Authenticationtype.IdentityServer, Globals.Manifest.AuthModeEnum);
            Assert.Empty(outlook.CommandBar());
            Assert.Equal(3, Button(outlook, ConfigurationId).ImageList.Images.Count);
            // Start-up writes at least one file to the Logs folder.
            Assert.True(Directory.GetFiles(Path.Combine(AppData, "Logs")).Any());
        }

        [Fact]
        public void WindowsAuthenticationHidesConfigurationAndTheProbeDecidesTheMode()
        {
            SystemConfig(c => c["UseWindowsAuthentication"] = true);
            // With no manifest served, the mode comes from the probe, which under Windows
            // authentication gives IdentityServer with upgrades disabled.
            ChangeServer(s => s["ServeManifest"] = false);

            OutlookApplication outlook = StartOutlook();

            Assert.False(Button(outlook, ConfigurationId).Visible);
            Assert.Equal(Authenticationtype.IdentityServer, Globals.Manifest.AuthModeEnum);
            Assert.Equal(Upgradetype.Disabled, Globals.Manifest.UpgradModeEnum);
        }

        [Fact]
        public void WithoutSystemConfigTheCaptionsComeFromConfigResult()
        {
            Directory.CreateDirectory(AppData);
            // Without a system config the captions come from this per-user file, and the mode
            // falls back to Legacy.
            File.WriteAllText(Path.Combine(AppData, "configResult.json"), "{\"PluginButtonCaption\":\"My Calls\",\"ScheduleConferenceButtonCaption\":\"Book Call\"}");

            OutlookApplication outlook = StartOutlook("12.0.0.0");

            Assert.Equal("My Calls", outlook.Ribbon(ADXRibbons.msrOutlookExplorer).Single().Key.Caption);
            Assert.Equal("Book Call", Button(outlook, AddCallId).Caption);
            Assert.True(Button(outlook, ConfigurationId).Visible);
            Assert.Equal(Authenticationtype.Legacy, Globals.Manifest.AuthModeEnum);
            Assert.Equal(new[] { "Configuration", "About" }, outlook.CommandBar().Select(b => b.Caption));
        }

        [Fact]
        public void CallDetailsButtonShowsOnlyForTheOrganizer()
        {
            SystemConfig();
            OutlookApplication outlook = StartOutlook();

            outlook.OpenAppointment("Alex Example");
            Assert.Equal(new[] { "Add Video Call" }, outlook.Ribbon(ADXRibbons.msrOutlookAppointment).Single().Select(b => b.Caption));

            // The appointment ribbon has the button only when the organizer of the opened
            // appointment is the current user.
            outlook.OpenAppointment("Sam Sample");
            Assert.Empty(outlook.Ribbon(ADXRibbons.msrOutlookAppointment));
        }

        [Fact]
        public void AboutAndConfigurationOpenOnce()
        {
            SystemConfig();
            ChangeServer(s => s["Manifest"]["AuthenticationMode"] = "AuthenticationMode.Legacy");
            OutlookApplication outlook = StartOutlook("12.0.0.0");

            // About is opened once through the ribbon and once through the command bar, yet only
            // one About window exists.
            outlook.Click(Button(outlook, AboutId));
            outlook.CommandBar().Single(b => b.Caption == "About").PerformClick();
            Assert.Single(System.Windows.Forms.Application.OpenForms.OfType<About>());

            outlook.Click(Button(outlook, ConfigurationId));
            Configuration configuration = OpenForm<Configuration>();
            // In legacy mode the window shows the username field and hides the single-sign-on
            // panel.
            Assert.True(Find<System.Windows.Forms.TextBox>(configuration, "txtusername").Visible);
            Assert.False(Find<System.Windows.Forms.Panel>(configuration, "pnlSsoLogin").Visible);
            configuration.Close();

            // After Configuration is closed, the command bar opens it again without any message
            // box.
            outlook.CommandBar().Single(b => b.Caption == "Configuration").PerformClick();
            Assert.NotNull(OpenForm<Configuration>());
            Assert.Empty(Messages);
        }
    }
}
