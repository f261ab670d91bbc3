/*
 * Starts the desktop program. It sets up logging and visual styles and lets only one copy run at a
 * time. Run then loads preferences, asks for the server and applies the stored logging switches.
 * It starts forwarding and, when enabled, multicast broadcast, and runs the main window until it
 * closes. Run's finally block closes broadcast and forwarding however Application.Run ends.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using DorsaRen.LiveScores;
using DorsaRen.Properties;
using log4net;
using log4net.Config;
using ValneTix.Common;
using ValneTix.Cyrano;

namespace DorsaRen
{
    internal static class Program
    {
        private static readonly ILog s_log = LogManager.GetLogger(typeof(Program));

        /// <summary>
        /// The start: log, preferences, the server and language dialog, then the main window
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // Logging is configured first, so errors in everything after it reach the log,
            // including the startup failure caught below.
            XmlConfigurator.Configure();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // The named mutex is held for the whole run. bFirst is false when another process
            // already owns it. Disposing the mutex on leaving the block frees it for the next
            // start.
            using (Mutex mutex = new Mutex(true, "DorsaRen.SingleInstance", out bool bFirst))
            {
                if (!bFirst)
                {
                    MessageBox.Show(Strings.Program_AnotherInstance, Strings.Program_Error);
                    return;
                }

                try
                {
                    Run();
                }
                catch (Exception ex)
                {
                    s_log.Error("Error starting", ex);
                    // A startup failure is logged with its stack, but the box shows the user only
                    // the exception's message.
                    MessageBox.Show(Strings.Program_An_error_occurred_while_starting_ValneTix_Scoring_Device_Manager + "\n" + ex.Message, Strings.Program_Error);
                }
            }
        }

        private static void Run()
        {
            s_log.Info("Starting");
            Preferences.Load();

            // Loading the form measures the screen's DPI for FontFixer
            using (DpiTestForm dpiForm = new DpiTestForm())
            {
                dpiForm.Show();
                dpiForm.Hide();
            }

            using (SelectServerForm dlg = new SelectServerForm())
            {
                // Cancelling the server dialog ends the program before broadcast or forwarding are
                // started, so nothing needs closing.
                if (dlg.ShowDialog() != DialogResult.OK)
                    return;
                ServiceClient.SetServer(dlg.ServerName);
            }

            AppState appState = AppState.Load();
            // Both switches are static, so they are set here once for every connection and
            // uploader before the main window runs.
            CyranoConnection.EnableLogging = appState.EnableLogging;
            LiveScoresUploaderThread.EnableLogging = appState.EnableLogging;

            ForwardMgr.Initialize();
            if (BroadcastConfigForm.BroadcastEnabled)
                CyranoMulticastBroadcaster.Open(BroadcastConfigForm.BroadcastPort, BroadcastConfigForm.BroadcastAdapter);
            try
            {
                Application.Run(new MainForm(appState));
            }
            finally
            {
                // Runs even when the main window throws, so the broadcaster and forwards are
                // closed on every exit from Application.Run.
                CyranoMulticastBroadcaster.Close();
                ForwardMgr.CloseAll();
                s_log.Info("Stopped");
            }
        }
    }
}
