/*
 * Tests the upgrade check that runs when Configuration is opened and the server's manifest names
 * version 9.9.9. StartWithManifest writes the system config and a legacy manifest with the given
 * version, upgrade mode and hash, then starts Outlook. Depending on the mode, the answer given and
 * the hash, the installer is downloaded and opened, deleted unopened, or skipped; Configuration
 * opens only when a non-mandatory upgrade is declined or disabled.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AddinExpress.MSO;
using OutlookStandIn;
using VideoConferenceAddin;
using VideoConferencePlugin.Presentation;
using Xunit;

namespace VideoConference.Tests
{
    public class UpgradeTests : AddinTest
    {
        static OutlookApplication StartWithManifest(string version, string upgradeMode, string hash = "")
        {
            SystemConfig();
            ChangeServer(s =>
            {
                s["Manifest"]["AuthenticationMode"] = "AuthenticationMode.Legacy";
                s["Manifest"]["Version"] = version;
                s["Manifest"]["UpgradeMode"] = upgradeMode;
                s["Manifest"]["Hash"] = hash;
            });
            return StartOutlook();
        }

        [Fact]
        public void NewerVersionIsDownloadedAndItsInstallerStarted()
        {
            // The file named by the environment variable logs the files that get opened, so
            // deleting it first lets its appearance show that the installer was opened.
            string log = Environment.GetEnvironmentVariable("XDG_OPEN_LOG");
            File.Delete(log);
            OutlookApplication outlook = StartWithManifest("9.9.9", "UpgradeMode.Optional");

            OpenConfiguration(outlook);
            WaitFor(() => File.Exists(log));

            Assert.Equal(new[] { "Please upgrade to the latest version 9.9.9 . Do you want to upgrade now ?" }, Messages);
            // The installer path is the text after the last " open " in the log; it must be the
            // downloaded msi holding the content the server sent.
            string installer = File.ReadAllText(log).Split(new[] { " open " }, StringSplitOptions.None).Last().Trim();
            Assert.EndsWith("VideoConferencePluginSetup.msi", installer);
            Assert.Equal("Video conference plugin installer 9.9.9\n", File.ReadAllText(installer));
            // Once the installer is started, neither the progress window nor Configuration remains
            // open.
            Assert.Null(OpenForm<DownloadProgress>());
            Assert.Null(OpenForm<Configuration>());
        }

        [Fact]
        public void InstallerThatDoesNotMatchTheManifestHashIsDeletedAndNotStarted()
        {
            string log = Environment.GetEnvironmentVariable("XDG_OPEN_LOG");
            File.Delete(log);
            OpenConfiguration(StartWithManifest("9.9.9", "UpgradeMode.Optional", "0123456789abcdef0123456789abcdef"));
            // Two messages arrive: the upgrade prompt, answered OK, and then the hash error.
            WaitFor(() => Messages.Count == 2);

            Assert.Equal("Installer file has been changed. Cannot do the upgrade. Please, contact support", Messages.Last());
            // The mismatched download is removed from the temp folder and never opened.
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "VQPlugin", "VideoConferencePluginSetup.msi")));
            Assert.False(File.Exists(log));
        }

        [Fact]
        public void DeclinedOrDisabledUpgradeGoesOnToConfigurationUnlessMandatory()
        {
            // Cancel declines the optional upgrade, and Configuration opens anyway.
            Answers.Enqueue(DialogResult.Cancel);
            OpenConfiguration(StartWithManifest("9.9.9", "UpgradeMode.Optional"));
            Assert.Equal("You have chosen not to upgrade.", Messages.Last());
            Assert.NotNull(OpenForm<Configuration>());
            OpenForm<Configuration>().Close();
            Messages.Clear();

            // Disabled mode shows no prompt and goes straight to Configuration.
            OpenConfiguration(StartWithManifest("9.9.9", "UpgradeMode.Disabled"));
            Assert.Empty(Messages);
            Assert.NotNull(OpenForm<Configuration>());
            OpenForm<Configuration>().Close();

            // A declined mandatory upgrade does not go on.
            Answers.Enqueue(DialogResult.Cancel);
            OpenConfiguration(StartWithManifest("9.9.9", "UpgradeMode.Mandatory"));
            Assert.Equal("You have chosen not to upgrade.The plug-in will now exit.", Messages.Last());
            Assert.Null(OpenForm<Configuration>());
        }
    }
}
