/*
 * Stand-in for DiacomAppHub.Updater, the maker's update library (not served by any registry):
 * the members that App.cs calls, working from one setting and an update folder.
 * DIACOMAPPHUB_UPDATE_DIR names the update folder; without it the program does not go online.
 * The folder holds, per project, the newest version in <project>/version.txt, and the updater
 * program in updater/.
 */
using System.Diagnostics;

namespace DiacomAppHub.Updater.Classes
{
    public static class UpdateApp
    {
        internal static string UpdateDir => Environment.GetEnvironmentVariable("DIACOMAPPHUB_UPDATE_DIR");

        static string UpdaterDir => Path.Combine(Path.GetTempPath(), "DiacomAppHub.Updater");

        public static bool UseInternet => !string.IsNullOrEmpty(UpdateDir) && Directory.Exists(UpdateDir);

        /// <summary>Fetches the updater program from the update folder.</summary>
        public static void CheckAndDownloadUpdater()
        {
            string source = Path.Combine(UpdateDir, "updater");
            Directory.CreateDirectory(UpdaterDir);
            foreach (string file in Directory.GetFiles(source))
                File.Copy(file, Path.Combine(UpdaterDir, Path.GetFileName(file)), true);
        }

        /// <summary>Starts the fetched updater for the project, which replaces the files in appDir and restarts exePath.</summary>
        public static void StartUpdater(string project, string appDir, string exePath)
        {
            string updater = Path.Combine(UpdaterDir, OperatingSystem.IsWindows() ? "updater.exe" : "updater");
            Process.Start(new ProcessStartInfo(updater) { ArgumentList = { project, appDir, exePath, Path.Combine(UpdateDir, project) } });
        }
    }

    public class UpdateChecker
    {
        readonly string m_AppDir;
        readonly string m_Project;

        public UpdateChecker(string appDir, string project)
        {
            m_AppDir = appDir;
            m_Project = project;
        }

        /// <summary>True when the update folder holds a newer version than the one in the program's folder.</summary>
        public bool IsUpdateNeed()
        {
            string newest = Path.Combine(UpdateApp.UpdateDir, m_Project, "version.txt");
            string installed = Path.Combine(m_AppDir, "version.txt");
            if (!File.Exists(newest))
                return false;
            Version current = File.Exists(installed) ? Version.Parse(File.ReadAllText(installed).Trim()) : new Version(0, 0);
            return Version.Parse(File.ReadAllText(newest).Trim()) > current;
        }
    }
}
