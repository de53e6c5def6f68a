/*
 * Starts the handler: the first argument is the identity authority URI, or empty when none is
 * given. Application.Run keeps the process alive until AppContext calls Environment.Exit.
 */
using System;
using System.Windows.Forms;

namespace VQCallbackHandler
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            string identityService = "";
            if (args != null && args.Length > 0)
            {
                identityService = args[0];
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new AppContext(identityService));
        }       
    }
}
