using System;
using System.Windows.Forms;

namespace Global_Fleet_und_Trade
{
    internal static class Program
    {
        /// <summary>
        ///  Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
#if NETCOREAPP3_0_OR_GREATER
            Application.SetHighDpiMode(HighDpiMode.PerMonitorV2);
#endif
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            using (SplashForm splash = new SplashForm())
            {
                splash.Show();
                splash.Refresh();

                splash.AddLine("Initialisiere Hafenverwaltung...");
                Application.DoEvents();
                System.Threading.Thread.Sleep(700);

                splash.AddLine("Lade Schiffsregister...");
                Application.DoEvents();
                System.Threading.Thread.Sleep(700);

                splash.AddLine("Synchronisiere Handelsrouten...");
                Application.DoEvents();
                System.Threading.Thread.Sleep(700);

                splash.AddLine("Verbinde mit Weltserver...");
                Application.DoEvents();
                System.Threading.Thread.Sleep(700);

                splash.AddLine("Authentifiziere Programm...");
                Application.DoEvents();
                System.Threading.Thread.Sleep(2300);

                splash.Close();
            }

            Application.Run(new Form1());
        }
    }
}
