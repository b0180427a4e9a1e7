/*
 * Sets the UI culture from the "culture" app setting, defaulting to en-US, then runs ActivityForm
 * with the command-line arguments. If any argument starts with "-L:" in any letter case, remoting
 * is configured from MCActivity.exe.config beside the executable and a form always runs. Otherwise
 * a form runs only when ShowPrevInstanceIfExists returns false.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Configuration;
using System.Runtime.Remoting;
using System.Windows.Forms;
using MCActivity.Resources;

namespace MCActivity
{
    static class Program
    {
        /// <summary>
        /// Main entry point of the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            //Read and set culture
            String culture = ConfigurationManager.AppSettings["culture"];
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture ?? "en-US");

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if (args.Length > 0)
            {
                //args = Without Log
                bool noLog = true;

                for (int i = 0; i < args.Length; i++)
                {
                    // The length check stops Substring from throwing on arguments shorter than
                    // three characters, and the true argument makes "-l:" match too.
                    if (args[i].Length >= 3 && string.Compare(args[i].Substring(0, 3), "-L:", true) == 0)
                    {
                        noLog = false;
                        break;
                    }
                }

                if (noLog)
                {
                    if (!ActivityForm.ShowPrevInstanceIfExists(MCActivity.Resources.Strings.ApplicationClientTitle, true))
                    {
                        Application.Run(new ActivityForm(args));
                    }
                }
                else
                {
                    //Load Configuration for remote Log
                    RemotingConfiguration.Configure(AppDomain.CurrentDomain.BaseDirectory + "\\" + "MCActivity.exe.config", false);
                    // This branch skips the previous-instance check, so a logging run always opens
                    // its own form.
                    Application.Run(new ActivityForm(args));
                }
            }
            else
            {
                if (!ActivityForm.ShowPrevInstanceIfExists(MCActivity.Resources.Strings.ApplicationClientTitle, true))
                {
                    Application.Run(new ActivityForm(args));
                }
            }

        }
    }
}
