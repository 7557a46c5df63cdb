/*
 * Turns on visual styles, then runs Form1 as the main window until it closes, on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace UserInterface
{
    /// <summary>UserInterface.exe: opens the main window.</summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new Form1());
        }
    }
}
