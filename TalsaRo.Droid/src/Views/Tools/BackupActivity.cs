/*
 * Backs up the app's database file to a chosen folder or restores it from a chosen file, depending
 * on the view model's IsBackup flag. Save dispatches to DoBackup or DoRestore, and
 * OnActivityResult stores the path returned by a picker in the field that matches the current
 * mode. Both directions copy through CopyFile, and copy failures are added to the view model's
 * errors under "Directory" rather than thrown to the caller.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using TalsaRo.Core;
using TalsaRo.Core.Entities.Rules;
using TalsaRo.Core.ViewModels;
using Environment = System.Environment;

namespace TalsaRo.Droid.Views.Tools {
    [Activity(Label = "Backup")]
    public class BackupActivity : BaseActivity, IBaseDataEntry {
        private BackupViewModel _viewModel;

        protected override void OnCreate(Bundle bundle) {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.BaseEntryLayout);
        }

        public BackupViewModel ViewModel =>
            _viewModel ?? (_viewModel = (BackupViewModel) base.ViewModel);

        protected override void OnViewModelSet() {
            // Places a fragment bound to this activity's view model in the content frame.
            var frag = new BackupFragmentNew {ViewModel = ViewModel};
            SupportFragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, frag).Commit();
        }

        public void Save() {
            if (ViewModel.IsBackup) {
                DoBackup();
            }
            else {
                DoRestore();
            }
        }

        /// <summary>
        /// Vacuums the database and waits a second before copying. The source is the database file
        /// in the Personal folder; if that file does not exist, nothing is copied and no message is
        /// shown.
        /// </summary>
        private async Task DoBackup() {
            _viewModel.DoVacuum();
            await
            Task.Delay(1000);


            var appFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                Constants.DBDATANAME);
            
            var destinationFilepath = Path.Combine(ViewModel.DestinationDirectory, ViewModel.DestinationFileName);

            if (File.Exists(appFilePath)) {
                // The old backup is deleted first because CopyFile opens the destination with
                // File.OpenWrite, which does not truncate; a longer old file would otherwise keep
                // trailing bytes.
                if (File.Exists(destinationFilepath)) {
                    File.Delete(destinationFilepath);
                }
                try {
                    CopyFile(appFilePath, destinationFilepath);
                    Toast.MakeText(this, "Backup Successful", ToastLength.Short).Show();
                }

                catch (Exception ex) {
                    ViewModel.Errors.Add(new ValidationError(ex.Message, "Directory"));
                }
            }
        }

        private void DoRestore() {
            var sourcefilepath = ViewModel.RestoreFilename;

            // Closes the database before any of its files are touched.
            _viewModel.DoClose();
            var destinationFilepath2 = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                Constants.DBDATANAME);

            
            if (File.Exists(sourcefilepath)) {
                // The chosen file is first copied next to the database, and the old database is
                // deleted only after that copy succeeds. If CopyFile fails, the old database stays.
                var tempFilepath = destinationFilepath2 + ".tmp";
                try {
                    if (File.Exists(tempFilepath)) {
                        File.Delete(tempFilepath);
                    }
                    CopyFile(sourcefilepath, tempFilepath);
                }
                catch (Exception ex) {
                    ViewModel.Errors.Add(new ValidationError(ex.Message, "Directory"));
                    return;
                }
                // The old database is removed only after the chosen file has been copied to the
                // .tmp path.
                File.Delete(destinationFilepath2);
                // Side files with the -shm and -wal suffixes are deleted too, so none from the old
                // database remain beside the restored one.
                var shmDestinationFilepath = destinationFilepath2 + "-shm";
                if (File.Exists(shmDestinationFilepath)) {
                    File.Delete(shmDestinationFilepath);
                }
                var walDestinationFilepath = destinationFilepath2 + "-wal";
                if (File.Exists(walDestinationFilepath)) {
                    File.Delete(walDestinationFilepath);
                }
                try {
                    // If the move fails, the error is recorded and the copy stays at the .tmp
                    // path.
                    File.Move(tempFilepath, destinationFilepath2);
                    Toast.MakeText(this, "Restore Successful", ToastLength.Short).Show();
                }
                catch (Exception ex) {
                    ViewModel.Errors.Add(new ValidationError(ex.Message, "Directory"));
                }
            }
            else {
                Toast.MakeText(this, string.Format("File {0} does not exist", sourcefilepath), ToastLength.Short).Show();
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data) {
            base.OnActivityResult(requestCode, resultCode, data);

            // The picker returns its path in the "Directory" extra in both modes; it is ignored
            // unless the result is Ok.
            if (resultCode != Result.Ok) return;
            if (ViewModel.IsBackup) {
                ViewModel.DestinationDirectory = data.GetStringExtra("Directory");
            }
            else {
                ViewModel.RestoreFilename = data.GetStringExtra("Directory");
            }
        }

        /// <summary>
        /// Copies in chunks of 1000 bytes until ReadBytes returns an empty array at end of file.
        /// For example, a 2500-byte file is written as 1000, 1000 and 500 bytes. Errors are
        /// rethrown as a plain Exception with the same message, and both streams are closed in
        /// finally.
        /// </summary>
        private void CopyFile(string sourcePath, string destinationPath) {
            BinaryReader sourceStream = null;
            BinaryWriter destinationStream = null;

            try {
                sourceStream = new BinaryReader(File.OpenRead(sourcePath));
                // File.OpenWrite writes from the start without truncating, so callers delete the
                // destination before calling this.
                destinationStream = new BinaryWriter(File.OpenWrite(destinationPath));
                var buff = sourceStream.ReadBytes(1000);
                while (buff != null && buff.Length > 0) {
                    destinationStream.Write(buff);
                    buff = sourceStream.ReadBytes(1000);
                }
                destinationStream.Flush();
            }
            catch (Exception ex) {
                throw new Exception(ex.Message);
            }
            finally {
                sourceStream?.Close();
                destinationStream?.Close();
            }
        }
    }
}
