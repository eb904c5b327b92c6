/*
 * Drives a backup and restore screen for the app's SQLite data file. Prepare takes a BackupMode
 * from navigation, and the mode decides the caption, which checks Validate runs and whether
 * DoBackup copies anything. The view binds the file-name properties. BackupCommand runs DoBackup,
 * which validates and then copies the source file's bytes to the destination name through the
 * MvvmCross file store. Refresh restamps the destination name. DoVacuum and DoClose each open
 * their own connection from the factory and release it when their using block ends.
 */
using TalsaRo.Core.Entities;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.Infrastructure.Database;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.File;
using SQLite;
using System;
using System.IO;
using System.Resources;
using System.Windows.Input;

namespace TalsaRo.Core.ViewModels
{
    public class BackupViewModel : BaseEntryFormViewModel<BackupMode>
    {
        private enum Fields
        {
            FileName,
            RestoreFileName,
            All
        }

        /// <summary>
        /// This starts as the backup-mode wording, so a view bound before Prepare runs still shows
        /// a sensible prompt.
        /// </summary>
        private string _caption  = "Select the file name and location for the Backup";
        private string _sourceFileName = String.Empty;
        private string _destinationDirectory = String.Empty;
        /// <summary>
        /// The name is stamped once, at construction, with today's date as eight year-month-day
        /// digits. Refresh builds the same name again.
        /// </summary>
        private string _destinationFileName = "BimaBackup" + DateTime.Today.ToString("yyyyMMdd") + ".bak";
        private string _restoreFileName = String.Empty;
        private IMvxFileStore _fileStore;
        private BackupMode _backupMode;
        private readonly IMvxNavigationService _navigationService;
        private readonly IMvxSqliteConnectionFactory _factory;

        public BackupViewModel(IMvxFileStore fileStore, IMvxSqliteConnectionFactory factory, IMvxNavigationService navigationService)
        {
            _fileStore = fileStore;
            _navigationService = navigationService;
            _factory = factory;
            // Navigates to the fragment view model with no parameter.
            ShowBackupFragment = new MvxAsyncCommand(async () =>
            {
                await _navigationService.Navigate<BackupFragmentViewModel>();
            });
        }

        /// <summary>
        /// Prepare must run before IsBackup means anything. Until then, _backupMode holds the
        /// enum's default value.
        /// </summary>
        public override void Prepare(BackupMode parameter)
        {
            _backupMode = parameter;
            if(IsBackup)
            {
                Caption = "Select the file name and location for the Backup";
            }
            else
            {
                Caption = "Select the file name to restore";
            }
        }

        public IMvxAsyncCommand ShowBackupFragment { get; private set; }

        /// <summary>
        /// This is derived from _backupMode and raises no change notification of its own. Prepare
        /// pushes the visible difference through Caption instead.
        /// </summary>
        public bool IsBackup
        {
            get
            {
                return _backupMode == BackupMode.Backup;
            }
        }

        public string Caption
        {
            get { return _caption; }
            set
            {
                _caption = value;
                RaisePropertyChanged(() => Caption);
            }
        }

        public string SourceFileName
        {
            get { return _sourceFileName; }
            set
            {
                _sourceFileName = value;
                RaisePropertyChanged(() => SourceFileName);
            }
        }

        public string DestinationDirectory
        {
            get { return _destinationDirectory; }
            set
            {
                _destinationDirectory = value;
                RaisePropertyChanged(() => DestinationDirectory);
            }
        }

        public string DestinationFileName
        {
            get { return _destinationFileName; }
            set
            {
                _destinationFileName = value;
                RaisePropertyChanged(() => DestinationFileName);
            }
        }

        public string RestoreFilename
        {
            get { return _restoreFileName; }
            set
            {
                _restoreFileName = value;
                RaisePropertyChanged(() => RestoreFilename);
            }
        }

        /// <summary>
        /// Each read of this property builds a new command. It has no CanExecute predicate, so it
        /// can always execute, and DoBackup enforces the mode and the errors.
        /// </summary>
        public ICommand BackupCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    DoBackup();
                });
            }
        }

        /// <summary>
        /// In restore mode, or when any validation error exists, this returns without touching any
        /// file. The view reads the problems from Errors.
        /// </summary>
        public void DoBackup()
        {
            Validate();
            if (this.IsBackup && this.Errors.Count == 0)
            {
                // The destination is deleted before the read. If TryReadBinaryFile then fails, the
                // old backup is already gone and no new one is written.
                if (_fileStore.Exists(_destinationFileName))
                {
                    _fileStore.DeleteFile(_destinationFileName);
                }
                byte[] data;
                // The whole source is read into memory in one array, then written out in one call.
                if (_fileStore.TryReadBinaryFile(_sourceFileName, out data))
                {
                    _fileStore.WriteFile(_destinationFileName, data);
                }
            }
        }

        /// <summary>
        /// Errors is cleared and rebuilt on every call. The backup checks run independently, so a
        /// blank source name fails both the required check and the exists check. The backup-name
        /// error is also keyed to the FileName field.
        /// </summary>
        private void Validate()
        {
            this.Errors.Clear();
            if (this.IsBackup)
            {
                if (string.IsNullOrWhiteSpace(_sourceFileName))
                {
                    this.Errors.Add(new ValidationError("Data File Name Required", Fields.FileName.ToString()));
                }

                if(!this._fileStore.Exists(_sourceFileName))
                {
                    this.Errors.Add(new ValidationError("Data File Name does not exist", Fields.FileName.ToString()));
                }

                if (string.IsNullOrWhiteSpace(_destinationFileName))
                {
                    this.Errors.Add(new ValidationError("Backup File Name Required", Fields.FileName.ToString()));
                }
            }
            else
            {
                // Restore mode checks only that a name was entered. It does not check that the
                // file exists.
                if (string.IsNullOrWhiteSpace(_restoreFileName))
                {
                    this.Errors.Add(new ValidationError("Data File Name Required", Fields.RestoreFileName.ToString()));
                }
            }
        }

        public override void Refresh()
        {
            // Goes through the property setter so that bound views see the new name.
            DestinationFileName = "BimaBackup" + DateTime.Today.ToString("yyyyMMdd") + ".bak";
        }

        public void DoVacuum()
        {
            // VACUUM rebuilds the database file to drop free pages. The checkpoint that follows
            // copies the write-ahead log's pages back into the main file before the connection is
            // disposed.
            using (var conn = _factory.GetConnection(Constants.DBDATANAME, true))
            {
                conn.Execute("VACUUM");
                conn.ExecuteScalar<string>("PRAGMA wal_checkpoint(2)");
            }
        }

        public void DoClose()
        {
            // The connection comes from the factory and is closed explicitly. The using block then
            // disposes it.
            using (var conn = _factory.GetConnection(Constants.DBDATANAME, true))
            {
                conn.Close();
            }
        }
    }
}
