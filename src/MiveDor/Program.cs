/*
 * Entry point. It turns on visual styles, the default text rendering and the UI culture, then runs
 * one form chosen by the first argument; a missing or unknown argument opens the main window.
 */
using System;
using System.Windows.Forms;
using MiveDor.Device.Update;
using MiveDor.Tools;

namespace MiveDor
{
    static class Program
    {
        /// <summary>
        /// Starts the main window; "preferences" or "update" as argument starts that dialog instead.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            BLShared.SetUICulture();

            // Only the first argument counts, and it is compared after ToLowerInvariant, so
            // "UPDATE" matches "update". An empty args array gives the empty string, which falls
            // through to the main window.
            string start = args.Length > 0 ? args[0].ToLowerInvariant() : string.Empty;
            if (start == "preferences")
            {
                Application.Run(new PreferencesForm());
            }
            else if (start == "update")
            {
                Application.Run(new frmUpdate());
            }
            else
            {
                Application.Run(new GARRALIA270MiveDor());
            }
        }
    }
}
