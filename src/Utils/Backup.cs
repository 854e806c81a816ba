/*
 * Backs up the application data folder as a zip archive and restores it from one. Restore extracts
 * into a temporary folder and asks the user to confirm. Only a Yes answer swaps that folder in for
 * the data folder and shuts the application down. Errors are shown in message boxes instead of
 * being thrown.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Windows;
using FakturaMVVM.Properties;

namespace FakturaMVVM.Utils
{
    public class Backup
    {
        public static string TempDirectory => Path.Combine(Properties.Settings.Default.UserBackupPath, Properties.Settings.Default.AppDataFolder);

        public static bool Create(string fullPath)
        {
            try
            {
                // If the archive does not exist yet, a folder named after today's short date, with
                // '/' replaced by '-', is created under the backup path. An existing archive is
                // deleted first, because ZipFile.CreateFromDirectory throws when the destination
                // file already exists.
                if (!File.Exists(fullPath)) Directory.CreateDirectory(Path.Combine(Properties.Settings.Default.UserBackupPath, DateTime.Today.ToShortDateString().Replace('/', '-')));
                else File.Delete(fullPath);
                string source = FakturaSettings.AppPath;
                string destination = fullPath;
                // Passing false for the base directory stores entries relative to AppPath.
                // Extracting into TempDirectory then gives a tree that can be moved straight into
                // AppPath's place.
                ZipFile.CreateFromDirectory(source, destination, CompressionLevel.Fastest, false);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"{MessageResources.ErrorDuringPerformingBackup}{Environment.NewLine}({ex.Message})", Resources.Error, MessageBoxButton.OK);
                return false;
            }
        }

        public static void Restore(string path)
        {
            if (extractArchive(path)) {
                // AppPath creates the folder on every read, so it is read once, before the delete.
                string appPath = FakturaSettings.AppPath;
                Directory.Delete(appPath, true);
                // The move only succeeds because the old folder was deleted just before.
                Directory.Move(TempDirectory, appPath);
                MessageBox.Show(MessageResources.RestoreOperationWasSuccesful, Resources.Message, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                App.makeBackup = false;
                Application.Current.Shutdown();
            }
            else if (Directory.Exists(TempDirectory)) Directory.Delete(TempDirectory, true);
        }

        private static bool extractArchive(string path)
        {
            try
            {
                if (Directory.Exists(TempDirectory)) Directory.Delete(TempDirectory, true);
                ZipFile.ExtractToDirectory(path, TempDirectory);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"{MessageResources.ErrorArchive}: {Environment.NewLine}{ex.Message}", Resources.Message, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            FileInfo fileInfo = new FileInfo(path);
            // The date shown is the archive file's creation time on disk. Any answer other than
            // Yes, Cancel included, stops the restore.
            if (MessageBox.Show($"{MessageResources.RestoreDatabaseAndSettingsfromDay} {fileInfo.CreationTime} ?" +
                $"{Environment.NewLine}{MessageResources.CurrentDataWillLost}", Resources.Message, MessageBoxButton.YesNoCancel, MessageBoxImage.Question) == MessageBoxResult.Yes)
                return true;
            else return false;
        }
    }
}
