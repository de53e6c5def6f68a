// Stand-in for Outlook, the host program that loads the add-in (Outlook is not available here).
// It does the host's part only: creates the AddinModule, hands it the application object, raises
// the module's events as Add-in Express does, shows the explorer ribbon and command bar as buttons
// and opens appointment windows whose Word editor takes what the add-in inserts.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AddinExpress.MSO;
using VideoConferenceAddin;
using Outlook = Microsoft.Office.Interop.Outlook;
using Word = Microsoft.Office.Interop.Word;

namespace OutlookStandIn
{
    /// <summary>
    /// Outlook's application object; its MAPI namespace and current user are the same object.
    /// </summary>
    public class OutlookApplication : Outlook._Application, Outlook.NameSpace, Outlook.Recipient
    {
        public OutlookApplication(string currentUser, string version)
        {
            Name = currentUser;
            Version = version;
        }

        public string Version { get; }
        public string Name { get; }
        public string Address => Name;
        public Outlook.AddressEntry AddressEntry => null;
        public Outlook.Recipient CurrentUser => this;
        public AppointmentInspector Inspector { get; private set; }
        public AddinModule Addin { get; private set; }

        public Outlook.NameSpace GetNamespace(string Type)
        {
            return this;
        }

        public Outlook.Inspector ActiveInspector()
        {
            return Inspector;
        }

        /// <summary>Loads the add-in the way Outlook and Add-in Express do at start.</summary>
        public AddinModule LoadAddin()
        {
            Addin = new AddinModule();
            Addin.ConnectToHost(this);
            Addin.CreateRibbon("Microsoft.Outlook.Explorer");
            Addin.CreateRibbon("Microsoft.Outlook.Appointment");
            Addin.StartupComplete();
            return Addin;
        }

        /// <summary>Opens a new appointment in an inspector, which becomes the active one.</summary>
        public AppointmentInspector OpenAppointment(string organizer)
        {
            Inspector = new AppointmentInspector(new Appointment { Organizer = organizer });
            foreach (ADXOutlookAppEvents events in Addin.ControlsOf<ADXOutlookAppEvents>())
                events.RaiseNewInspector(Inspector, "Calendar");
            return Inspector;
        }

        /// <summary>Clicks a ribbon button of the add-in; the appointment ribbon's context is its inspector.</summary>
        public void Click(ADXRibbonButton button)
        {
            Addin.RibbonAction(button.Id, button.Ribbons == ADXRibbons.msrOutlookAppointment ? Inspector : null);
        }

        /// <summary>The visible ribbon buttons of one ribbon, each with its group.</summary>
        public ILookup<ADXRibbonGroup, ADXRibbonButton> Ribbon(ADXRibbons ribbon)
        {
            return Addin.ControlsOf<ADXRibbonGroup>().Where(g => g.Ribbons == ribbon && g.Visible)
                .SelectMany(g => g.Controls.OfType<ADXRibbonButton>().Where(b => b.Visible), (g, b) => new { g, b })
                .ToLookup(x => x.g, x => x.b);
        }

        /// <summary>The explorer's command bar is shown in Outlook 2007, or in the ribbon while UseForRibbon is on.</summary>
        public ADXCommandBarButton[] CommandBar()
        {
            return Addin.ControlsOf<ADXOlExplorerCommandBar>().Where(bar => Version.StartsWith("12.") || bar.UseForRibbon)
                .SelectMany(bar => bar.Controls.OfType<ADXCommandBarButton>().Where(b => b.Visible)).ToArray();
        }
    }

    public class AppointmentInspector : Outlook.Inspector
    {
        public AppointmentInspector(Appointment item)
        {
            Item = item;
        }

        public Appointment Item { get; }
        public object CurrentItem => Item;
        public object WordEditor => Item;
    }

    /// <summary>An appointment item and the Word document that edits its body.</summary>
    public class Appointment : Outlook.AppointmentItem, Word.Document, Word.Range
    {
        public string Organizer { get; set; }
        public string Body { get; set; } = "";
        public Word.Range Content => this;

        /// <summary>Word reads the file (HTML here) and the whole content becomes its text.</summary>
        public void InsertFile(string FileName)
        {
            string html = File.ReadAllText(FileName);
            string text = Regex.Replace(html, @"<(br|/p|/div|/tr|/h\d)[^>]*>", "\r\n", RegexOptions.IgnoreCase);
            Body = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", "")).Trim();
        }
    }

    class MainWindow : Form
    {
        private readonly OutlookApplication app;
        private readonly string organizer;
        private readonly FlowLayoutPanel ribbon = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 90, WrapContents = false };

        public MainWindow(OutlookApplication app, string organizer)
        {
            this.app = app;
            this.organizer = organizer;
            Text = "Outlook (stand-in) - " + app.Name + " - " + app.Version;
            Width = 800;
            Height = 240;
            Controls.Add(ribbon);
            Load += (sender, e) => ShowRibbon();
            Activated += (sender, e) => ShowRibbon();
        }

        private void ShowRibbon()
        {
            ribbon.Controls.Clear();
            foreach (IGrouping<ADXRibbonGroup, ADXRibbonButton> group in app.Ribbon(ADXRibbons.msrOutlookExplorer))
                ribbon.Controls.Add(Group(group.Key.Caption, group.Select(b => Button(b.Caption, () => app.Click(b)))));
            Button[] bar = app.CommandBar().Select(b => Button(b.Caption, b.PerformClick)).ToArray();
            if (bar.Length > 0)
                ribbon.Controls.Add(Group("Command bar", bar));
            ribbon.Controls.Add(Group("Calendar", new[] { Button("New Appointment", OpenAppointment) }));
        }

        private void OpenAppointment()
        {
            AppointmentInspector inspector = app.OpenAppointment(organizer);
            Form window = new Form { Text = "Appointment - organizer " + organizer, Width = 640, Height = 480, StartPosition = FormStartPosition.Manual, Location = new System.Drawing.Point(40, 260) };
            TextBox body = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Vertical };
            FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 90 };
            foreach (IGrouping<ADXRibbonGroup, ADXRibbonButton> group in app.Ribbon(ADXRibbons.msrOutlookAppointment))
                bar.Controls.Add(Group(group.Key.Caption, group.Select(b => Button(b.Caption, () => app.Click(b)))));
            window.Controls.Add(body);
            window.Controls.Add(bar);
            Timer refresh = new Timer { Interval = 300, Enabled = true };
            refresh.Tick += (sender, e) => body.Text = inspector.Item.Body;
            window.FormClosed += (sender, e) => refresh.Dispose();
            window.Show();
        }

        private static GroupBox Group(string caption, System.Collections.Generic.IEnumerable<Button> buttons)
        {
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
            panel.Controls.AddRange(buttons.ToArray());
            GroupBox box = new GroupBox { Text = caption, AutoSize = true, Height = 80, Width = 30 + 110 * panel.Controls.Count };
            box.Controls.Add(panel);
            return box;
        }

        private static Button Button(string caption, Action click)
        {
            Button button = new Button { Text = caption, Width = 100, Height = 40 };
            button.Click += (sender, e) => click();
            return button;
        }
    }

    static class Program
    {
        /// <summary>Arguments: current user name, organizer of new appointments, Outlook version.</summary>
        [STAThread]
        static void Main(string[] args)
        {
            string user = args.Length > 0 ? args[0] : "Alex Example";
            string organizer = args.Length > 1 ? args[1] : user;
            string version = args.Length > 2 ? args[2] : "16.0.0.0";
            OutlookApplication app = new OutlookApplication(user, version);
            app.LoadAddin();
            Application.Run(new MainWindow(app, organizer));
        }
    }
}
