using System;
using System.Windows.Forms;

namespace SYTERIAClient
{
    /// <summary>
    /// The program's entry: runs the main window.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new SYTERIAClientUserInterface());
        }
    }
}
