/*
 * Hosts the home screen's menu grid and acts on the messages its view model sends: opening the
 * product page, the file selector, registration changes, and database backup and restore.
 * OnViewModelSet replaces the bundled system database when its version differs, shows AMC and demo
 * notices and runs the schema upgrade. Backup exports the data database under a dated name.
 * Restore lets the user pick a document, copies it to the cache, stages it beside the live
 * database and then swaps it in, after which the app must be restarted. The five messenger tokens
 * are created in OnCreate and disposed in OnDestroy.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using TalsaRo.Core;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Helpers;
using TalsaRo.Core.Infrastructure.Database;
using TalsaRo.Core.Messages;
using TalsaRo.Core.Repositories.Upgrade;
using TalsaRo.Core.ViewModels;
using TalsaRo.Droid.Helpers;
using Google.Android.Material.Snackbar;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using System;
using System.IO;
using System.Reflection;
using System.Net;
using System.Net.Security;
using System.Threading.Tasks;
using System.Diagnostics;
using Plugin.CurrentActivity;
using Android.Provider;

namespace TalsaRo.Droid.Views
{
    [Activity(Label = "Home", LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    public class HomeView : BaseActivity
    {
        /// <summary>
        /// Set in OnViewModelSet and read by the back handler and message handlers, so those depend
        /// on the view model having been set first.
        /// </summary>
        private HomeViewModel homeViewModel;
        /// <summary>
        /// Tags the document-picker request that RestoreDb starts.
        /// </summary>
        private const int PICK_RESTORE_FILE_REQUEST_CODE = 2000;
        private MvxSubscriptionToken _mvxMessageTokenTextMessage;
        private MvxSubscriptionToken _mvxMessageTokenSelectedMessage;
        private MvxSubscriptionToken _mvxMessageTokenVerifyRegistrationMessage;
        private MvxSubscriptionToken _mvxMessageTokenBackup;
        private MvxSubscriptionToken _mvxMessageTokenRestore;

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.homeview);
            var recyclerView = FindViewById<MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView>(Resource.Id.recyclerview);
            if (recyclerView != null)
            {
                // Each grid cell is treated as 125 dp wide, and the grid gets as many columns as
                // fit across the screen.
                int noOfColumns = calculateNoOfColumns(this, 125);
                var mLayoutManager = new GridLayoutManager(this, noOfColumns, 1, false);
                recyclerView.SetLayoutManager(mLayoutManager);
            }

            // Every subscription receives messages from any sender, so each handler checks the
            // sender or the payload itself.
            _mvxMessageTokenTextMessage = Messenger.Subscribe<TextMessage>(msg => TextMessageReceived(msg));
            _mvxMessageTokenSelectedMessage = Messenger.Subscribe<SelectedMessage>(msg => MenuItemSelectedMessageReceived(msg));
            _mvxMessageTokenVerifyRegistrationMessage = Messenger.Subscribe<RegistrationStatusChangeMessage>(msg => RegistrationMessageReceived(msg));
            _mvxMessageTokenBackup = Messenger.Subscribe<BackupMessage>(msg => BackupDb());
            _mvxMessageTokenRestore = Messenger.Subscribe<RestoreMessage>(msg => RestoreDb());
     
            // The handler accepts a server certificate only when no SSL policy error is reported
            // for it.
            ServicePointManager.ServerCertificateValidationCallback += (o, cert, chain, errors) => errors == SslPolicyErrors.None;
        }

        protected override void OnViewModelSet()
        {
            homeViewModel = (HomeViewModel)ViewModel;
            // The system database is copied again only when the version the view model reports
            // differs from the constant, so an unchanged install keeps its existing copy.
            if (homeViewModel.SystemDatabaseVersion() != Constants.SystemDatabaseVersion)
            {
                CopySystemDatabase();
            }

            MenuId = Resource.Menu.homemenu;

            // MinValue stands for no recorded due date. The 30-day window also covers a date
            // already passed, which gets the expired title.
            if (Setting.NextAmcDue > DateTime.MinValue && Setting.NextAmcDue < DateTime.Now.AddDays(30))
            {
                var title = string.Empty;
                if (Setting.NextAmcDue < DateTime.Now)
                {
                    title = "Amc Expired";
                }
                else
                {
                    // TimeSpan.Days truncates, so a due date 10.7 days away reads as 10 days.
                    title = string.Format("Amc Expires in {0} days", (Setting.NextAmcDue - DateTime.Now).Days);
                }
     
                new AlertDialog.Builder(this)
               .SetTitle(title)
               .SetMessage("Kindly renew your AMC to avail Latest Plans & Features.")
               .SetPositiveButton("Ok", (sender, args) =>
               {
               })
               .SetCancelable(false)
               .Show();
            }

            // The upgrade runs after any system database copy. Its failure is only shown in an
            // alert, and the home screen carries on.
            var dbUpgrade = new DbUpgrade();
            try
            {
                dbUpgrade.Upgrade();
            }
            catch (Exception ex)
            {
               Mvx.Resolve<IUserDialogs>().Alert(ex.Message);
            }

            if (Setting.Status == ApplicationStatus.Demo)
            {
                var demoExpiryDate = Setting.InstallationDate;
                // The expiry date is compared with midnight today, so the notice switches to
                // expired once Today reaches InstallationDate plus DemoExpiryPeriod.
                if (demoExpiryDate.AddDays(Constants.DemoExpiryPeriod) > DateTime.Today)
                {
                    var snackBar = Snackbar.Make(FindViewById(Android.Resource.Id.Content), "Demo period will expire on " + Setting.InstallationDate.AddDays(Constants.DemoExpiryPeriod).ToString("dd/MM/yyyy"), Snackbar.LengthIndefinite);
                    snackBar.SetAction("Ok", b =>
                    {
                        snackBar.Dismiss();
                    });
                   snackBar.Show();
                }
                else
                {
                    Snackbar.Make(FindViewById(Android.Resource.Id.Content), "Demo period expired", Snackbar.LengthIndefinite)
                         .SetAction("Ok", b =>
                         {
                         })
                         .Show();
                }
            }
        }

        public override void OnBackPressed()
        {
            // A selected parent means the grid is showing a submenu, so Back moves up one level
            // instead of leaving the screen.
            if (homeViewModel.SelectedParent != null)
            {
                homeViewModel.BackCommand.Execute();
            }
            else
            {
                var factory = MvvmCross.Mvx.IoCProvider.Resolve<IMvxSqliteConnectionFactory>();
                if (factory != null)
                {
                    // The data database connection is closed before the activity finishes at the
                    // top level.
                    factory.GetConnection(Constants.DBDATANAME, true).Close();
                }

                base.OnBackPressed();
            }
        }

        private void MenuItemSelectedMessageReceived(SelectedMessage msg)
        {
            if (msg.Sender is HomeViewModel && msg.IntValue == 1400)
            {
                StartActivity(typeof(FileSelectorActivity));
            }
        }

        private void RegistrationMessageReceived(RegistrationStatusChangeMessage msg)
        {
            if (msg.Sender is RegistrationViewModel)
            {
                homeViewModel.ShowDemo = Setting.Status == ApplicationStatus.Demo;
            }
        }

        private void TextMessageReceived(TextMessage msg)
        {
            if (msg.Sender is HomeViewModel && msg.Message == "Upgrade")
            {
                var uri = Android.Net.Uri.Parse(TalsaRoConst.ProductPageUrl);
                var intent = new Intent(Intent.ActionView, uri);

                StartActivity(intent);
            }
        }

        /// <summary>
        /// Replaces the system database in the documents folder with the copy embedded in this
        /// assembly, named "&lt;assembly name&gt;.Data.&lt;DBNAME&gt;".
        /// </summary>
        private void CopySystemDatabase()
        {
            var docsFolderPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), Constants.DBNAME);
            var folder = Assembly.GetExecutingAssembly().GetName().Name + ".Data";

            if (File.Exists(docsFolderPath))
            {
                // Any existing file is removed first, so the check below always passes and the
                // embedded copy is always written again.
                File.Delete(docsFolderPath);
            }

            if (!File.Exists(docsFolderPath))
            {
                using (var assetStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(folder + "." + Constants.DBNAME))
                using (var dest = File.Create(docsFolderPath))
                    assetStream.CopyTo(dest);
            }
        }

        protected override void OnDestroy()
        {
            _mvxMessageTokenTextMessage.Dispose();
            _mvxMessageTokenSelectedMessage.Dispose();
            _mvxMessageTokenVerifyRegistrationMessage.Dispose();
            _mvxMessageTokenBackup.Dispose();
            _mvxMessageTokenRestore.Dispose();
            
            base.OnDestroy();
        }

        private int calculateNoOfColumns(Context context, float columnWidthDp)
        {
            DisplayMetrics displayMetrics = context.Resources.DisplayMetrics;
            // Screen width is converted to dp and divided by the column width, rounding to the
            // nearest whole column. For example, 1080 px at density 3.0 is 360 dp, and 360 / 125 +
            // 0.5 = 3.38, which gives 3 columns.
            var noOfColumns = (int)(displayMetrics.WidthPixels / displayMetrics.Density / columnWidthDp + 0.5);

            return noOfColumns;
        }

        /// <summary>
        /// Vacuums the data database, waits one second after DoVacuum returns, then exports the
        /// file through AndroidExport. The user sees either a snackbar naming the file or a toast.
        /// </summary>
        private async Task BackupDb()
        {
            homeViewModel.DoVacuum();

            await Task.Delay(1000);

            try
            {
            var sourcePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), Constants.DBDATANAME);

            // The name carries a yyyyMMdd stamp, so two backups made on the same day get the same
            // name.
            var fileName = "BimaBackup" + DateTime.Today.ToString("yyyyMMdd");

            if (File.Exists(sourcePath))
            {
                AndroidExport export = new AndroidExport();
                if (export.ExportFile(sourcePath, fileName))
                {
                    var snackBar = Snackbar.Make(FindViewById(Android.Resource.Id.Content), "Backup Successful. " + fileName + " generated in Download Folder", Snackbar.LengthIndefinite);
                    snackBar.SetAction("Ok", b =>
                    {
                        snackBar.Dismiss();
                    });
                    snackBar.Show();
                }
                else
                {
                    // If the source file does not exist, nothing is shown. A toast appears only
                    // when ExportFile returns false or throws.
                    Android.Widget.Toast.MakeText(this, $"Backup could not be completed", Android.Widget.ToastLength.Short).Show();
                }
             }
        }
            catch (Exception ex)
            {
                    Android.Widget.Toast.MakeText(this, $"Backup could not be completed" + ex.Message, Android.Widget.ToastLength.Short).Show();
                
            }
        }

        private void RestoreDb()
        {
            // Opens the system document picker limited to files it reports as
            // application/octet-stream. The result arrives in OnActivityResult.
            Intent intent = new Intent(Intent.ActionOpenDocument);
            intent.AddCategory(Intent.CategoryOpenable);
            intent.SetType("*/*");
            string[] mimetypes = { "application/octet-stream" };
            intent.PutExtra(Intent.ExtraMimeTypes, mimetypes);

            this.StartActivityForResult(intent, PICK_RESTORE_FILE_REQUEST_CODE);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // A cancelled picker returns a result other than Ok, so nothing is restored.
            if (resultCode == Result.Ok)
            {
                var uri = data.Data;

                // A single fixed file name in the cache directory is reused for every restore.
                var tempFileName = Path.Combine(this.CacheDir.Path.ToString(), "newbackup.db");

                // If this copy fails, its toast shows and the temp file is removed, so DoRestore
                // finds no file to restore.
                newRestoreDb(uri, tempFileName);
                DoRestore(tempFileName);
            }
        }

        /// <summary>
        /// Copies the picked document's content stream into tempFileName in 1024-byte chunks.
        /// </summary>
        private void newRestoreDb(Android.Net.Uri uri, string tempFileName)
        {
            BinaryWriter writer = null;

            var reader = CrossCurrentActivity.Current.AppContext.ContentResolver.OpenInputStream(uri);

            try
            {
                if (File.Exists(tempFileName))
                {
                    // File.OpenWrite does not truncate an existing file, so without this delete a
                    // shorter new copy would keep the old file's trailing bytes.
                    File.Delete(tempFileName);
                }

                byte[] buffer = new byte[1024];

                writer = new BinaryWriter(File.OpenWrite(tempFileName));

                int bytesRead;
                // Read returns 0 at the end of the stream, which ends the loop. Only bytesRead
                // bytes from each buffer are written.
                while ((bytesRead = reader.Read(buffer, 0, buffer.Length)) > 0)
                    writer.Write(buffer, 0, bytesRead);
                writer.Flush();
            }
            catch (Exception ex)
            {
                Android.Widget.Toast.MakeText(this, $"Backup could not be completed" + ex.Message, Android.Widget.ToastLength.Short).Show();
                if (writer != null)
                {
                    writer.Close();
                }
                File.Delete(tempFileName);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader.Dispose();
                }
                if (writer != null)
                {
                    writer.Close();
                    writer.Dispose();
                }
            }
        }

        /// <summary>
        /// Closes the database through the view model, copies sourcePath to "&lt;db&gt;.restore",
        /// deletes the live database and its -shm and -wal files, then moves the staged copy into
        /// place. A failed copy leaves the live database untouched.
        /// </summary>
        private void DoRestore(string sourcePath)
        {
            homeViewModel.DoClose();

            var destinationPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), Constants.DBDATANAME);

            if (File.Exists(sourcePath))
            {
                var stagedPath = destinationPath + ".restore";
                try
                {
                    if (File.Exists(stagedPath))
                    {
                        File.Delete(stagedPath);
                    }
                    // stagedPath was deleted just above because CopyFile opens it with
                    // File.OpenWrite, which does not truncate.
                    CopyFile(sourcePath, stagedPath);
                }
                catch (Exception ex)
                {
                    if (File.Exists(stagedPath))
                    {
                        File.Delete(stagedPath);
                    }
                    Toast.MakeText(this, "Restore Failed " + ex.Message, ToastLength.Short).Show();
                    return;
                }

                if (File.Exists(destinationPath))
                {
                    File.Delete(destinationPath);
                }

                // SQLite keeps these shared-memory and write-ahead-log files beside the database.
                // Removing them stops SQLite from pairing the restored file with logs left by the
                // old one.
                var shmFile = destinationPath + "-shm";
                if (File.Exists(shmFile))
                {
                    File.Delete(shmFile);
                }

                var walFile = destinationPath + "-wal";
                if (File.Exists(walFile))
                {
                    File.Delete(walFile);
                }

                try
                {
                    // By this point the live database file has already been deleted, so if the
                    // move fails the user sees the toast and the data file is gone until a later
                    // restore succeeds.
                    File.Move(stagedPath, destinationPath);
                    var snackBar = Snackbar.Make(FindViewById(Android.Resource.Id.Content), "Restore Successful. Please restart Application", Snackbar.LengthIndefinite);
                    snackBar.SetAction("Ok", b =>
                    {
                        snackBar.Dismiss();
                    });
                    snackBar.Show();
                    Toast.MakeText(this, "Restore Successful", ToastLength.Short).Show();
                }
                catch (Exception ex)
                {
                    Toast.MakeText(this, "Restore Failed " + ex.Message, ToastLength.Short).Show();
                }
            }
            else
            {
                Toast.MakeText(this, $"File {sourcePath} does not exist", ToastLength.Short).Show();
            }
        }

        /// <summary>
        /// Copies the file in 1000-byte blocks. Any exception is rethrown as a plain Exception that
        /// carries only the message, which DoRestore catches and shows.
        /// </summary>
        private void CopyFile(string sourcePath, string destinationPath)
        {
            BinaryReader reader = null;
            BinaryWriter writer = null;

            try
            {
                reader = new BinaryReader(File.OpenRead(sourcePath));
                writer = new BinaryWriter(File.OpenWrite(destinationPath));

                // ReadBytes returns an empty array at end of file, and that ends the loop.
                byte[] buffer = reader.ReadBytes(1000);

                while (buffer != null && buffer.Length != 0)
                {
                    writer.Write(buffer);
                    buffer = reader.ReadBytes(1000);
                }
                writer.Flush();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                if (reader != null) { reader.Close(); }
                if (writer != null) { writer.Close(); }
            }
        }
    }
}
