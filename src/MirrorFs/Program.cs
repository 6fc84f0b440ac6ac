/*
 * Starts the app: enables visual styles, creates the shared strings form before the main window,
 * and runs the main window, telling it whether "--hide" was among the arguments.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace MirrorFs
{
    public static class Program
    {
        public static frmStrings strings;

        /// <summary>
        /// Base directory that always ends with a separator, so file names can be appended
        /// directly.
        /// </summary>
        public static string AppPath = AppDomain.CurrentDomain.BaseDirectory + (AppDomain.CurrentDomain.BaseDirectory.EndsWith(Convert.ToString(Path.DirectorySeparatorChar)) ? "" : Convert.ToString(Path.DirectorySeparatorChar));

        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Program.strings = new frmStrings();
            Application.Run(new frmMain(Array.IndexOf(args, "--hide") >= 0));
        }
    }
}
