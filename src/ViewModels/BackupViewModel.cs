/*
 * Backs the backup screen of a WPF view. The backup folder and the manual-backup flag read and
 * write the application settings directly, while the auto flag lives only in this view-model. Each
 * command is created on first read and cached in its field. CreateBackup writes a backup into a
 * dated subfolder of the chosen folder, RestoreBackup passes a file picked in an open dialog to
 * Backup.Restore, and DefaultFolder and SelectFolder change the folder. The constructor turns the
 * auto flag on when manual backup is off.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using FakturaMVVM.Properties;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;

using Backup = FakturaMVVM.Utils.Backup;

namespace FakturaMVVM.ViewModels
{
    public class BackupViewModel : Core.BaseViewModel
    {
        #region Field members

        private bool manualBackup;
        /// <summary>
        /// Starts false and is not stored in settings; only the constructor and the AutoBckup
        /// setter change it.
        /// </summary>
        private bool autoBackup;
        private ICommand createBackup;
        private ICommand defaultFolder;
        private ICommand restoreBackup;
        private ICommand selectFolder;

        #endregion

        #region Public Properties
        /// <summary>
        /// Reads and writes Settings.Default.UserBackupPath with no field of its own, so the folder
        /// commands and CreateBackup all see the same value; the setter raises the notification
        /// that updates the shown path.
        /// </summary>
        public string BackupPath
        {
            get { return Properties.Settings.Default.UserBackupPath; }
            set
            {
                Settings.Default.UserBackupPath = value;
                OnPropertyChanged("BackupPath");
            }
        }

        public Boolean ManualBackup
        {
            get { return Properties.Settings.Default.ManualBackup; }
            set
            {
                // Chained assignment: the value goes into the setting, then the same value into
                // the field; the getter reads the setting.
                manualBackup =  Settings.Default.ManualBackup = value;
                OnPropertyChanged("ManualBackup");
            }
        }

        /// <summary>
        /// The notification string must match this property name exactly as spelled, or bound
        /// controls will not refresh.
        /// </summary>
        public Boolean AutoBckup
        {
            get { return autoBackup; }
            set
            {
                autoBackup = value;
                OnPropertyChanged("AutoBckup");
            }
        }

        #endregion

        #region Commands

        public ICommand CreateBackup
        {
            get
            {
                // The ?? keeps a single instance after the first read; the setter below can
                // replace it.
                return createBackup ?? (createBackup = new RelayCommand(param =>
                {
                    // The target is BackupPath\<today's short date>\BackupFileName. The date
                    // folder's name follows the current culture's short date pattern, slashes
                    // made dashes. Success is reported only when Create returns true.
                    if (Backup.Create(Path.Combine(BackupPath, DateTime.Today.ToShortDateString().Replace('/', '-'), Settings.Default.BackupFileName)))
                    {
                        // Uses the Windows Forms MessageBox aliased at the top; when Create
                        // returns false nothing is shown here.
                        MessageBox.Show(MessageResources.BackupOperationWasSuccesful, Resources.Message,
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }

                }, null));
            }
            set { createBackup = value; }
        }

        public ICommand DefaultFolder
        {
            get
            {
                return defaultFolder ?? (defaultFolder = new RelayCommand(
                    param =>
                    {
                        // Goes through BackupPath rather than the setting, so the change
                        // notification fires and the view updates.
                        BackupPath = Settings.Default.DefaultBackupPath;
                    }, null));
            }
        }

        public ICommand RestoreBackup
        {
            get
            {
                return restoreBackup ?? (restoreBackup = new RelayCommand(parm =>
                {
                    // The dialog opens in the current backup folder.
                    System.Windows.Forms.FileDialog d = new System.Windows.Forms.OpenFileDialog();
                    d.InitialDirectory = BackupPath;
                    d.Title = MessageResources.SelectArchive;
                    d.DefaultExt = "bak";
                    // The filter is label|pattern pairs joined by '|': the first pair shows *.bak
                    // files, the second all files, with labels from resources.
                    d.Filter = string.Format("{0} (*.bak)|*.bak|{1} (*.*)|*.*", MessageResources.BakFiles, MessageResources.AllFiles);
                    // Restore runs only on OK; cancelling leaves everything unchanged.
                    if (d.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        Backup.Restore(d.FileName);
                    }
                }, null));
            }
        }

        public ICommand SelectFolder
        {
            get
            {
                return selectFolder ?? (selectFolder = new RelayCommand(param =>
                {
                    System.Windows.Forms.FolderBrowserDialog d = new System.Windows.Forms.FolderBrowserDialog();
                    // The dialog result is not checked; a new dialog starts with an empty
                    // SelectedPath, so cancelling without picking leaves BackupPath as it was.
                    d.ShowDialog();
                    if (!string.IsNullOrWhiteSpace(d.SelectedPath))
                    {
                        BackupPath = d.SelectedPath;
                    }
                },null));
            }
            set { selectFolder = value; }
        }

        #endregion

        #region Constructor members
        /// <summary>
        /// AutoBckup is set only when manual backup is off; otherwise it keeps its default of
        /// false.
        /// </summary>
        public BackupViewModel()
        {
            if(!Settings.Default.ManualBackup)
                AutoBckup = true;
        }
        #endregion
    }
}
