/*
 * Starts the Windows Forms message loop on an STA thread, run by an RNitroContext tray
 * application.
 */
using System;
using System.Windows.Forms;

internal static class Program
{
    [STAThread]
    private static void Main()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(new RNitroContext());
    }
}
