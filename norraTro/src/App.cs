/*
 * Decides startup: when internet use is allowed and a newer release is needed, it fetches and
 * launches the updater, then shuts down; otherwise it shows the main window.
 */
using System.Windows;
using System.IO;
using System.Reflection;
using DiacomAppHub.Updater.Classes;

namespace norraTro
{
    public partial class App : Application
    {
        private MainWindow m_MainWindow;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // While the update decision is pending, only an explicit Shutdown call can end the
            // process.
            Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            if (CheckUpdates())
            {
                return;
            }
            // Once the update path is ruled out, closing the main window ends the application.
            Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;

            m_MainWindow = new MainWindow();
            m_MainWindow.Show();
        }

        private string m_UpdateProject = "norratro";

        private bool CheckUpdates()
        {
            if (UpdateApp.UseInternet && IsUpdateNeeded())
            {
                StartUpdater();
                App.Current.Shutdown();
                return true;
            }
            return false;
        }

        private bool IsUpdateNeeded()
        {
            UpdateChecker updateChecker = new UpdateChecker(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), m_UpdateProject);
            return updateChecker.IsUpdateNeed();
        }

        private void StartUpdater()
        {
            UpdateApp.CheckAndDownloadUpdater();
            // Runs only after the previous line has fetched the updater, so the two calls must
            // stay in this order.
            UpdateApp.StartUpdater(m_UpdateProject, Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Assembly.GetExecutingAssembly().Location);
        }
    }
}
