using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

namespace TalsaRo.Droid.Views
{
    /// <summary>
    /// Picks a folder, or a file when the "ShowFile" extra is true, starting in the "Directory" extra's
    /// folder (the external storage root when that is empty or missing). The chosen path goes back as
    /// the "Directory" extra.
    /// </summary>
    [Activity(Label = "Select")]
    public class FileSelectorActivity : Activity
    {
        private const string SELECT_FOLDER = "[Select this folder]";
        private const string UP = "..";
        private ListView _listView;
        private List<string> _names;
        private string _directory;
        private bool _showFile;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _showFile = Intent.GetBooleanExtra("ShowFile", false);
            SetContentView(Resource.Layout.file_selector);
            _listView = FindViewById<ListView>(Resource.Id.fileList);
            _listView.ItemClick += (s, e) => Pick(_names[e.Position]);
            var directory = Intent.GetStringExtra("Directory");
            Open(Directory.Exists(directory) ? directory : Android.OS.Environment.ExternalStorageDirectory.Path);
        }

        /// <summary>
        /// Lists the folder: the pick row (folders only), the way up, its folders (ending in "/") and,
        /// when files are shown, its files.
        /// </summary>
        private void Open(string directory)
        {
            var names = new List<string>();
            try
            {
                if (!_showFile) names.Add(SELECT_FOLDER);
                if (Directory.GetParent(directory) != null) names.Add(UP);
                names.AddRange(Directory.GetDirectories(directory).Select(d => Path.GetFileName(d) + "/").OrderBy(n => n));
                if (_showFile) names.AddRange(Directory.GetFiles(directory).Select(Path.GetFileName).OrderBy(n => n));
            }
            catch (Exception ex)
            {
                Toast.MakeText(this, ex.Message, ToastLength.Short).Show();
                return;
            }
            _directory = directory;
            _names = names;
            _listView.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, _names);
        }

        private void Pick(string name)
        {
            if (name == SELECT_FOLDER)
                Return(_directory);
            else if (name == UP)
                Open(Directory.GetParent(_directory).FullName);
            else if (name.EndsWith("/"))
                Open(Path.Combine(_directory, name.TrimEnd('/')));
            else
                Return(Path.Combine(_directory, name));
        }

        private void Return(string path)
        {
            var data = new Intent();
            data.PutExtra("Directory", path);
            SetResult(Result.Ok, data);
            Finish();
        }
    }
}
