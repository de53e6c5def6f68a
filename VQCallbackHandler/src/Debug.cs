/*
 * Writes the handler's trace log. InitialiseTrace opens a dated file under the user's application
 * data folder, adds it as a Trace listener and deletes logs older than 30 days. DebugMessage
 * writes levelled lines to that file or shows dialogs, so InitialiseTrace must run first.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace VQCallbackHandler
{
    class Debug
    {
        private static BooleanSwitch myBoolSwitch = new BooleanSwitch("myBoolSwitch", "VideoConferencePlugin1 General");
        private static TraceSwitch myTraceSwitch = new TraceSwitch("myTraceSwitch", "VideoConferencePlugin2 General");
        private static FileStream myTraceLog;
        private static TextWriterTraceListener myListener;
        internal static string TracePath = "";
        /// <summary>
        /// With DebugMe true, every level-2 message also opens a dialog. DebugLevel 4 lets levels
        /// 2, 3 and 4 reach the file.
        /// </summary>
        internal static bool DebugMe = true;
        internal static int DebugLevel = 4;
        public static void InitialiseTrace()
        {
            try
            {
                TracePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\VideoConferencingPlugin\\CallBackLogs";
                if (!Directory.Exists(TracePath))
                {
                    Directory.CreateDirectory(TracePath);
                }
                // One file per day, with the date in dd-MM-yy inside parentheses; Append adds to
                // that day's file on later runs. If the file is held open, this throws, the catch
                // shows a dialog, and myListener stays null.
                myTraceLog = new FileStream(TracePath + "\\VideoConferenceCallbackLog (" + DateTime.Now.ToString("dd-MM-yy") + ").txt", FileMode.Append);
                myListener = new TextWriterTraceListener(myTraceLog);
                Trace.AutoFlush = true;
                Trace.Listeners.Add(myListener);
                Trace.WriteLineIf(myTraceSwitch.TraceVerbose, "Initialise Trace");
                System.Diagnostics.Debug.Listeners.Add(new System.Diagnostics.TextWriterTraceListener(Console.Out));
                System.Diagnostics.Debug.AutoFlush = true;
                System.Diagnostics.Debug.Indent();
                // Runs after myListener is set because it logs through DebugMessage.
                ClearOldDebugFiles();
            }
            catch (Exception Ex)
            {
                MessageBox.Show("Error Initialising Trace for Debugging. " + Environment.NewLine + "The VideoConferencePlugin folder or Trace file may be opened :- " + Ex.Message, "VideoConferencePlugin Debug");
            }
        }
        private static bool ClearOldDebugFiles()
        {
            try
            {

                string[] files = System.IO.Directory.GetFiles(TracePath);
                Array.Sort(files);
                DebugMessage(3, files.Length.ToString() + " Log files found");
                foreach (string path in files)
                {
                    string fileName = path.Replace(TracePath, "");
                    // The date is read between the first '(' and ')'. A name without them, or with
                    // another date form, makes Substring or ParseExact throw, which ends the loop
                    // and leaves later files in place.
                    int dateStart = fileName.IndexOf("(") + 1;
                    int dateEnd = fileName.IndexOf(")");
                    string dateString = fileName.Substring(dateStart, dateEnd - dateStart);
                    DateTime dateValue = DateTime.ParseExact(dateString, "dd-MM-yy", CultureInfo.InvariantCulture);
                    // Days counts whole days from the file date's midnight: a log from 30 days ago
                    // gives 30 and is kept, one from 31 days ago is deleted.
                    if ((System.DateTime.Now - dateValue).Days > 30)
                    {
                        System.IO.File.Delete(path);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                DebugMessage(2, "Error in ClearOldDebugFiles : " + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Level 1 always shows a warning dialog and writes nothing. Levels 2 to 4 write a
        /// timestamped line when DebugLevel exceeds the level minus one. Any other level writes
        /// nothing but still flushes.
        /// </summary>
        internal static void DebugMessage(int Level, String dbMessage)
        {
            try
            {
                switch (Level)
                {
                    case 1:
                        MessageBox.Show(dbMessage, "VideoConferencePlugin", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                    case 2:
                        if (DebugMe) MessageBox.Show(dbMessage, "VideoConferencePlugin", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        if (DebugLevel > 1)
                        {
                            myListener.WriteLine(DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss") + " -2- " + dbMessage);
                        }
                        break;
                    case 3:
                        if (DebugLevel > 2)
                        {
                            myListener.WriteLine(DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss") + " -3- " + dbMessage);
                        }
                        break;
                    case 4:
                        if (DebugLevel > 3)
                        {
                            myListener.WriteLine(DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss") + " -4- " + dbMessage);
                        }
                        break;
                }
                myListener.Flush();
            }
            catch (Exception ex)
            {
                // If InitialiseTrace failed, myListener is null and writes end up here. Frame 1
                // names the method that called DebugMessage.
                StackTrace st = new StackTrace();
                Console.WriteLine(st.GetFrame(1).GetMethod().Name);
                MessageBox.Show("Error writing Trace : " + ex.Message + " " + st.GetFrame(1).GetMethod().Name);
            }
            finally
            {

            }
        }
    }
}
