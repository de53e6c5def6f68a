/*
 * Abstract base of the test classes, giving each test a fresh add-in environment. The constructor
 * deletes the per-user data folder and the machine-wide system config, restores the server
 * settings file from the copy read when the class loads, clears the add-in's static Globals, and
 * starts a timer that answers open message boxes. The helpers write the system config and server
 * settings, start Outlook with the add-in loaded, find forms and controls, read and write the
 * logins file, encrypt and decrypt login results, and run the callback handler process. Parallel
 * test runs are disabled because every test shares these files and static fields.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OutlookStandIn;
using VideoConferenceAddin.BusinessLogic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VideoConference.Tests
{
    /// <summary>
    /// Each test starts like a fresh Outlook on a fresh profile: its own ApplicationData (tests/run
    /// points XDG_CONFIG_HOME at a scratch folder), no system config, the stand-in server's base
    /// settings, the add-in's static state cleared. Message boxes are answered and recorded.
    /// </summary>
    public abstract class AddinTest : IDisposable
    {
        /// <summary>
        /// The tests change what the server answers by rewriting the settings file at this path,
        /// which comes from the environment.
        /// </summary>
        static readonly string SettingsPath = Environment.GetEnvironmentVariable("STANDIN_SETTINGS");
        /// <summary>
        /// Read once, before any test changes the file, so that each constructor can put the base
        /// settings back.
        /// </summary>
        static readonly string BaseSettings = File.ReadAllText(SettingsPath);
        protected static readonly string AppData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VideoConferencingPlugin");
        static readonly string SystemConfigFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "VideoConferencingPlugin", "SystemConfiguration.json");
        protected static readonly string LoginsFile = Path.Combine(AppData, "logins.json");
        /// <summary>
        /// The text of each message box, in the order the timer found them.
        /// </summary>
        protected readonly List<string> Messages = new List<string>();
        /// <summary>Answers to the coming message boxes, in order; OK once they run out.</summary>
        protected readonly Queue<DialogResult> Answers = new Queue<DialogResult>();
        /// <summary>
        /// A Windows Forms timer ticks only while a message loop runs, so boxes are answered from
        /// inside the modal loop of a shown box or from the DoEvents calls in WaitFor.
        /// </summary>
        private readonly System.Windows.Forms.Timer messageBoxes = new System.Windows.Forms.Timer { Interval = 100 };

        protected AddinTest()
        {
            // Removes logins, logs and other per-user files left by earlier tests; File.Delete
            // does nothing when the config file is absent.
            if (Directory.Exists(AppData))
                Directory.Delete(AppData, true);
            File.Delete(SystemConfigFile);
            File.WriteAllText(SettingsPath, BaseSettings);
            // The add-in keeps its state in static fields, which would otherwise carry over
            // between tests in the same process.
            Globals.SystemConfigObj = null;
            Globals.ConfigObj = null;
            Globals.Manifest = null;
            Globals.APIManagerObj = null;
            Globals.LoggedInMode = default(VideoConferencePlugin.Models.Authenticationtype);
            Globals.LoginStatus = false;
            Globals.CoSpaceId = "";
            Globals.URL = "";
            Globals.TextboxURL = "";
            messageBoxes.Tick += (sender, e) =>
            {
                // Message boxes are recognized by type name and their text is read from a private
                // field by reflection; ToArray copies the list because setting DialogResult closes
                // the box and changes OpenForms.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                {
                    Messages.Add((string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box));
                    box.DialogResult = Answers.Count > 0 ? Answers.Dequeue() : DialogResult.OK;
                }
            };
            messageBoxes.Start();
        }

        public void Dispose()
        {
            // Closes leftover windows so that OpenForm in the next test does not find them;
            // ToArray is needed again because closing a form changes OpenForms.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                form.Close();
            messageBoxes.Dispose();
            File.Delete(SystemConfigFile);
        }

        /// <summary>
        /// The file is parsed fresh on every access, so the result reflects its current content.
        /// </summary>
        protected static JObject ServerSettings => JObject.Parse(File.ReadAllText(SettingsPath));

        /// <summary>
        /// Reads, changes and rewrites the whole settings file, so changes from earlier calls in
        /// the same test persist.
        /// </summary>
        protected static void ChangeServer(Action<JObject> change)
        {
            JObject settings = ServerSettings;
            change(settings);
            File.WriteAllText(SettingsPath, settings.ToString());
        }

        /// <summary>The admin's SystemConfiguration.json, pointing at the stand-in server.</summary>
        protected static void SystemConfig(Action<JObject> change = null)
        {
            JObject settings = ServerSettings;
            JObject config = new JObject
            {
                ["VQPluginButtonCaption"] = "Video Calls",
                ["ScheduleConferenceButtonCaption"] = "Add Video Call",
                ["ConferenceManagerUri"] = "localhost:" + settings["ConferenceManagerPort"],
                ["SavePassword"] = true,
                ["UseWindowsAuthentication"] = false,
                ["Revision"] = "1",
                ["UpdateURL"] = false,
                ["ResetLogin"] = false,
                ["IdentityAuthorityUri"] = "http://localhost:" + settings["IdentityAuthorityPort"],
                ["IsPerMachine"] = false
            };
            // The change runs before the file is written, so a test can override any key, for
            // example blank IdentityAuthorityUri.
            change?.Invoke(config);
            Directory.CreateDirectory(Path.GetDirectoryName(SystemConfigFile));
            File.WriteAllText(SystemConfigFile, config.ToString());
        }

        protected static OutlookApplication StartOutlook(string version = "16.0.0.0")
        {
            OutlookApplication outlook = new OutlookApplication("Alex Example", version);
            outlook.LoadAddin();
            return outlook;
        }

        /// <summary>Clicks the explorer ribbon's Configuration button; the window it opened, if any.</summary>
        protected static VideoConferenceAddin.Configuration OpenConfiguration(OutlookApplication outlook)
        {
            // The explorer ribbon has a single group, and its first button is Configuration.
            outlook.Click(outlook.Ribbon(AddinExpress.MSO.ADXRibbons.msrOutlookExplorer).Single().First());
            return OpenForm<VideoConferenceAddin.Configuration>();
        }

        /// <summary>Lets the message loop run until the condition holds.</summary>
        protected static void WaitFor(Func<bool> condition, int seconds = 30)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                // Fails the test when the limit passes instead of letting it hang.
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
                // Pumps messages so that timers, message boxes and form events keep running while
                // the test waits.
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        protected static T OpenForm<T>() where T : Form
        {
            // Returns null when no such form is open and throws when more than one is.
            return Application.OpenForms.OfType<T>().SingleOrDefault();
        }

        protected static T Find<T>(Control form, string name) where T : Control
        {
            // Searches nested controls too, and throws unless exactly one control has that name.
            return (T)form.Controls.Find(name, true).Single();
        }

        protected static JObject Logins => JObject.Parse(File.ReadAllText(LoginsFile));

        protected static void SaveLogins(JObject logins)
        {
            Directory.CreateDirectory(AppData);
            File.WriteAllText(LoginsFile, logins.ToString());
        }

        /// <summary>The LoginResult as the add-in reads it.</summary>
        protected static JObject Decrypt(string data)
        {
            return JObject.Parse(new EnDecrypt().Decrypt(data));
        }

        protected static string Encrypt(JObject loginResult)
        {
            // The result is serialized without indentation before it is encrypted.
            return new EnDecrypt().Encrypt(loginResult.ToString(Formatting.None));
        }

        /// <summary>Runs VQCallbackHandler.exe from the add-in's folder, as the add-in does.</summary>
        protected static void RunHandler(string authority)
        {
            // The handler lies next to the add-in assembly and is started through mono with the
            // authority address as its only argument; the test allows it one minute to exit.
            string exe = Path.Combine(Path.GetDirectoryName(typeof(Globals).Assembly.Location), "VQCallbackHandler.exe");
            using (Process handler = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + authority) { UseShellExecute = false }))
                Assert.True(handler.WaitForExit(60000), "the handler did not end");
        }
    }
}
