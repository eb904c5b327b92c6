// Stands in for Android.App (Activity, Application, Service, dialogs, attributes), Android.Content (Context, Intent,
// ContentResolver) and Android.Content.PM. Activities are plain objects: MvvmCross.Host.AndroidHost starts them and
// records every intent; dialogs and toasts print through HostLog; files are real.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MvvmCross.Host;
using Uri = Android.Net.Uri;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        private static readonly Resources SharedResources = new Resources();

        public virtual Context ApplicationContext => Application.Context;

        public Resources Resources => SharedResources;

        public string PackageName => AndroidHost.PackageName;

        public PackageManager PackageManager { get; } = new PackageManager();

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public Java.IO.File CacheDir => new Java.IO.File(Android.OS.Environment.Folder("cache"));

        public Java.IO.File FilesDir => new Java.IO.File(Android.OS.Environment.Folder("files"));

        public Permission CheckSelfPermission(string permission) => Permission.Granted;

        public object GetSystemService(string name) => name == InputMethodService ? new InputMethodManager() : null;

        public virtual void StartActivity(Intent intent) => AndroidHost.Start(null, intent, -1);

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraMimeTypes = "android.intent.extra.MIME_TYPES";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent()
        {
        }

        public Intent(string action) => Action = action;

        public Intent(string action, Uri uri) : this(action) => Data = uri;

        public Intent(Context packageContext, System.Type type) => ComponentType = type;

        public string Action { get; set; }

        public Uri Data { get; set; }

        public string Type { get; set; }

        /// <summary>The activity class an explicit intent names.</summary>
        public System.Type ComponentType { get; }

        public ActivityFlags Flags { get; set; }

        public List<string> Categories { get; } = new List<string>();

        public Bundle Extras { get; } = new Bundle();

        public Intent PutExtra(string name, object value)
        {
            Extras.Values[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => Extras.GetString(name);

        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.GetBoolean(name, defaultValue);

        public Intent SetDataAndType(Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent SetType(string type)
        {
            Type = type;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent AddCategory(string category)
        {
            Categories.Add(category);
            return this;
        }

        public static Intent CreateChooser(Intent target, string title) => new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

        /// <summary>The host takes every intent, so some handler is always found.</summary>
        public ComponentName ResolveActivity(PackageManager pm) => new ComponentName(AndroidHost.PackageName, ComponentType?.FullName ?? Action);

        public override string ToString() => string.Join(" ", new object[] { Action ?? ComponentType?.Name, Data, Type, Extras.Values.Count > 0 ? "{" + Extras + "}" : null }.Where(p => p != null));
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        NoHistory = 2,
        NewTask = 4,
        NewDocument = 8,
        ClearTask = 16,
        ClearWhenTaskReset = 32
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; }

        public string ClassName { get; }
    }

    public class ActivityNotFoundException : Exception
    {
    }

    public class ContentValues : Java.Lang.Object
    {
        internal readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public void Put(string key, string value) => Values[key] = value;
    }

    /// <summary>Opens the real file that a file:// or content:// URI names (see Android.Net.Uri.Path).</summary>
    public class ContentResolver : Java.Lang.Object
    {
        public Stream OpenInputStream(Uri uri) => File.OpenRead(uri.Path);

        public Stream OpenOutputStream(Uri uri) => File.Create(uri.Path);

        /// <summary>Makes the entry as a file in the folder the URI names, named by its display name.</summary>
        public Uri Insert(Uri url, ContentValues values)
        {
            Directory.CreateDirectory(url.Path);
            values.Values.TryGetValue(Android.Provider.MediaStore.MediaColumns.DisplayName, out var name);
            return Uri.Parse("content://media" + Path.Combine(url.Path, name ?? values.Values[Android.Provider.MediaStore.MediaColumns.Title]));
        }
    }

    public class DialogClickEventArgs : EventArgs
    {
    }

    public interface IDialogInterface
    {
        void Cancel();
        void Dismiss();
    }

    public interface IDialogInterfaceOnDismissListener
    {
        void OnDismiss(IDialogInterface dialog);
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        KeyboardHidden = 32,
        Orientation = 128,
        ScreenSize = 1024
    }

    public enum LaunchMode
    {
        Multiple,
        SingleTop,
        SingleTask,
        SingleInstance
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }
    }

    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo { VersionName = AndroidHost.VersionName };
    }
}

namespace Android.App
{
    using Android.Content;

    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;

        public string[] Actions { get; }
    }

    public class Application : Context
    {
        private static Context _context;

        public Application() => _context = this;

        /// <summary>The app's context: the running Application, or a plain one when none was made.</summary>
        public static Context Context => _context ?? new Application();

        public override Context ApplicationContext => this;

        public virtual void OnCreate()
        {
        }
    }

    public class Service : Context
    {
    }

    /// <summary>A screen. AndroidHost.Launch creates it, sets Intent and runs OnCreate(null), OnStart, OnResume and
    /// OnCreateOptionsMenu; Finish runs OnPause, OnStop, OnDestroy and hands SetResult's result to the starter.</summary>
    public class Activity : Context
    {
        private readonly Dictionary<int, Dialog> _dialogs = new Dictionary<int, Dialog>();
        private View _content;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal IMenu OptionsMenu;

        public Intent Intent { get; set; }

        public bool IsFinishing { get; private set; }

        public Window Window { get; } = new Window();

        public LayoutInflater LayoutInflater => new LayoutInflater(this);

        public MenuInflater MenuInflater { get; } = new MenuInflater();

        /// <summary>The views of the layout set by SetContentView, made on first ask.</summary>
        private View Content
        {
            get
            {
                lock (_dialogs)
                    return _content ?? (_content = new FrameLayout(this));
            }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnBackPressed() => Finish();

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        protected virtual Dialog OnCreateDialog(int id) => null;

        /// <summary>As on Android, the dialog made for an id is kept and shown again on later calls.</summary>
        public void ShowDialog(int id)
        {
            if (!_dialogs.TryGetValue(id, out var dialog))
                _dialogs[id] = dialog = OnCreateDialog(id);
            dialog?.Show();
        }

        public virtual void SetContentView(int layoutResID) => _content = LayoutInflater.Inflate(layoutResID, null);

        public void SetContentView(View view) => _content = view;

        internal View ContentView => _content;

        public T FindViewById<T>(int id) where T : View => Content.FindViewById<T>(id);

        public View FindViewById(int id) => Content.FindViewById(id);

        public void RunOnUiThread(Action action) => action();

        public bool ShouldShowRequestPermissionRationale(string permission) => false;

        /// <summary>The host grants at once.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            HostLog.Write("[permission] " + string.Join(", ", permissions) + " granted");
            OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray());
        }

        public override void StartActivity(Intent intent) => AndroidHost.Start(this, intent, -1);

        public void StartActivityForResult(Intent intent, int requestCode) => AndroidHost.Start(this, intent, requestCode);

        public void SetResult(Result resultCode, Intent data = null)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void Finish()
        {
            lock (_dialogs)
            {
                if (IsFinishing)
                    return;
                IsFinishing = true;
            }
            OnPause();
            OnStop();
            OnDestroy();
            AndroidHost.Finished(this);
        }

        /// <summary>True while OnCreate runs: fragment transactions committed then run after it, as on Android.</summary>
        internal bool Creating { get; private set; }

        internal void Create()
        {
            Creating = true;
            OnCreate(null);
            Creating = false;
            Created();
            OnStart();
            OnResume();
            OnCreateOptionsMenu(OptionsMenu = new HostMenu());
        }

        internal virtual void Created()
        {
        }

        internal void DeliverResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    /// <summary>Prints when shown; Cancel and Dismiss reach the DialogFragment that made it.</summary>
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal AndroidX.Fragment.App.DialogFragment Owner;

        public Dialog(Context context) => Context = context;

        public Context Context { get; }

        public bool IsShowing { get; private set; }

        public bool RequestWindowFeature(int featureId) => true;

        public void Show()
        {
            IsShowing = true;
            AndroidHost.LastDialog = this;
            HostLog.Write("[dialog] " + Describe());
        }

        internal virtual string Describe() => Owner?.GetType().Name ?? GetType().Name;

        public void Dismiss()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            Owner?.Dismiss();
        }

        public void Cancel()
        {
            Owner?.OnCancel(this);
            Dismiss();
        }
    }

    public class AlertDialog : Dialog
    {
        private readonly string _text;

        private AlertDialog(Context context, string text) : base(context) => _text = text;

        internal override string Describe() => _text;

        public class Builder : Java.Lang.Object
        {
            private readonly Context _context;
            private string _title, _message, _buttons = "";

            public Builder(Context context) => _context = context;

            public Builder SetTitle(string title)
            {
                _title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                _message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                _buttons += " [" + text + "]";
                return this;
            }

            public Builder SetCancelable(bool cancelable) => this;

            public AlertDialog Show()
            {
                var dialog = new AlertDialog(_context, $"{_title}: {_message}{_buttons}");
                dialog.Show();
                return dialog;
            }
        }
    }

    public class ProgressDialog : Dialog
    {
        private string _message;

        public ProgressDialog(Context context) : base(context)
        {
        }

        public void SetMessage(string message) => _message = message;

        internal override string Describe() => "progress " + _message;
    }

    public class DatePickerDialog : Dialog
    {
        private readonly DateTime _date;
        private readonly EventHandler<DateSetEventArgs> _callBack;
        private readonly IOnDateSetListener _listener;

        public DatePickerDialog(Context context, int theme, EventHandler<DateSetEventArgs> callBack, int year, int monthOfYear, int dayOfMonth)
            : base(context)
        {
            _date = new DateTime(year, monthOfYear + 1, dayOfMonth);
            _callBack = callBack;
        }

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth)
            : this(context, 0, null, year, month, dayOfMonth) => _listener = listener;

        internal override string Describe() => "date picker " + _date.ToString("yyyy-MM-dd");

        /// <summary>Stand-in for the user picking a date and pressing OK (month counts from 0, as on Android).</summary>
        public void PickDate(int year, int month, int dayOfMonth)
        {
            _callBack?.Invoke(this, new DateSetEventArgs(new DateTime(year, month + 1, dayOfMonth)));
            _listener?.OnDateSet(new DatePicker(Context), year, month, dayOfMonth);
            Dismiss();
        }

        public interface IOnDateSetListener
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }

        public class DateSetEventArgs : EventArgs
        {
            public DateSetEventArgs(DateTime date) => Date = date;

            public DateTime Date { get; }
        }
    }
}
