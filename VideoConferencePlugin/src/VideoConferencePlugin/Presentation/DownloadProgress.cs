using System.Drawing;
using System.Windows.Forms;

namespace VideoConferencePlugin.Presentation
{
    /// <summary>
    /// Shown while the new installer downloads: the bar moves on a timer and is filled when the
    /// download ends.
    /// </summary>
    public class DownloadProgress : Form
    {
        private readonly ProgressBar progressBar = new ProgressBar { Name = "progressBar", Dock = DockStyle.Bottom, Maximum = 100 };
        private readonly Timer timer = new Timer { Interval = 200 };

        public DownloadProgress()
        {
            Name = "DownloadProgress";
            Text = "Downloading the update";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(320, 60);
            Controls.Add(new Label { Text = "Downloading the new version, please wait...", Dock = DockStyle.Top, Height = 30 });
            Controls.Add(progressBar);
            // Creeps towards the end without reaching it; FinishProgress fills it.
            timer.Tick += (sender, e) => progressBar.Value = progressBar.Value + (progressBar.Maximum - progressBar.Value) / 10;
        }

        public void TimerStart()
        {
            timer.Start();
        }

        public void FinishProgress()
        {
            timer.Stop();
            progressBar.Value = progressBar.Maximum;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
