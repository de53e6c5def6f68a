using System.Drawing;
using System.Windows.Forms;

namespace VideoConferencePlugin.Presentation
{
    /// <summary>
    /// The add-in's name and version.
    /// </summary>
    public class About : Form
    {
        public About()
        {
            Name = "About";
            Text = "About";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(300, 90);
            Controls.Add(new Label
            {
                Name = "lblAbout",
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                Text = "Video Conference Plugin" + "\n" + "Version " + GetType().Assembly.GetName().Version.ToString(3)
            });
        }
    }
}
