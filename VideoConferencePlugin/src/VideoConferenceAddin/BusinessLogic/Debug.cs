/*
 * Writes the add-in's trace to one file per day under the user's application data, and shows
 * message boxes for urgent levels. InitialiseTrace creates the folder, replaces any earlier
 * listener with one that appends to that day's file, and registers it with Trace. DebugMessage
 * then writes through that same static listener. Until InitialiseTrace has set a listener,
 * DebugMessage still shows its boxes but writes nothing to the file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace VideoConferenceAddin.BusinessLogic
{
    /// <summary>
    /// The add-in's trace: one log file a day under VideoConferencingPlugin\Logs, written as
    /// Globals.DebugLevel allows.
    /// </summary>
    class Debug
    {
        private static TextWriterTraceListener myListener;
        public static void InitialiseTrace()
        {
            try
            {
                string tracePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\VideoConferencingPlugin\\Logs";
                if (!Directory.Exists(tracePath))
                {
                    Directory.CreateDirectory(tracePath);
                }
                // A repeated call removes and closes the previous listener, so two listeners never
                // write at once and the old file is released.
                if (myListener != null)
                {
                    Trace.Listeners.Remove(myListener);
                    myListener.Close();
                }
                // FileShare.ReadWrite lets other processes open the log while this stream holds
                // it; the dd-MM-yy date in brackets gives each day its own file.
                myListener = new TextWriterTraceListener(new FileStream(tracePath + "\\VideoConferencePluginLog (" + DateTime.Now.ToString("dd-MM-yy") + ").txt", FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
                Trace.AutoFlush = true;
                Trace.Listeners.Add(myListener);
                DebugMessage(3, "Initialise Trace");
            }
            catch (Exception Ex)
            {
                MessageBox.Show("Error Initialising Trace for Debugging. " + Environment.NewLine + "The VideoConferencePlugin folder or Trace file may be opened :- " + Ex.Message, "VideoConferencePlugin Debug");
            }
        }
        internal static void DebugMessage(int Level, String dbMessage)
        {
            // Level 1 always shows a warning box; 2 shows a box while Globals.DebugMe is set. Each
            // level is logged while Globals.DebugLevel is at least that level.
            if (Level == 1)
                MessageBox.Show(dbMessage, "VideoConferencePlugin", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            else if (Level == 2 && Globals.DebugMe)
                MessageBox.Show(dbMessage, "VideoConferencePlugin", MessageBoxButtons.OK, MessageBoxIcon.Information);
            // For example, with Globals.DebugLevel 3, levels 2 and 3 are logged and level 4 is
            // not; level 1 never reaches the file.
            if (Level > 1 && Level <= Globals.DebugLevel && myListener != null)
            {
                myListener.WriteLine(DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss") + " -" + Level + "- " + dbMessage);
                myListener.Flush();
            }
        }
    }
}
