// Stands in for AndroidX: Fragment.App (fragments, dialog fragments, their manager and pager adapter), AppCompat's
// activity, Core.Content.FileProvider, ViewPager and RecyclerView. A committed fragment runs OnCreate and OnCreateView
// at once, its view goes into the container view; a shown dialog fragment also makes its dialog and prints it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using MvvmCross.Host;

namespace AndroidX.Fragment.App
{
    public class Fragment : Java.Lang.Object
    {
        public FragmentActivity Activity { get; private set; }

        public Context Context => Activity;

        public FragmentManager FragmentManager { get; internal set; }

        public Bundle Arguments { get; set; }

        public bool HasOptionsMenu { get; set; }

        public View View { get; private set; }

        public string Tag { get; private set; }

        public bool IsAdded => FragmentManager != null;

        internal int ContainerId { get; private set; }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        /// <summary>The host grants at once.</summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            HostLog.Write("[permission] " + string.Join(", ", permissions) + " granted");
            OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Permission.Granted).ToArray());
        }

        public bool ShouldShowRequestPermissionRationale(string permission) => false;

        /// <summary>The result comes back to the activity's OnActivityResult.</summary>
        public void StartActivityForResult(Intent intent, int requestCode) => Activity.StartActivityForResult(intent, requestCode);

        internal void Attach(FragmentActivity activity, FragmentManager manager, ViewGroup container, string tag)
        {
            Activity = activity;
            FragmentManager = manager;
            Tag = tag;
            ContainerId = container?.Id ?? 0;
            OnCreate(null);
            View = OnCreateView(activity.LayoutInflater, container, null);
            if (container != null && View != null)
                container.AddView(View);
            Attached();
        }

        internal virtual void Attached()
        {
        }
    }

    public class DialogFragment : Fragment
    {
        public Dialog Dialog { get; private set; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        public virtual void OnCancel(IDialogInterface dialog)
        {
        }

        public void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();

        internal override void Attached()
        {
            Dialog = OnCreateDialog(null);
            Dialog.Owner = this;
            Dialog.Show();
        }

        public void Dismiss()
        {
            var manager = FragmentManager;
            if (manager == null)
                return;
            manager.Remove(this);
            Dialog?.Dismiss();
        }
    }

    public class FragmentActivity : Activity
    {
        private FragmentManager _fragmentManager;

        public FragmentManager SupportFragmentManager => _fragmentManager ?? (_fragmentManager = new FragmentManager(this));

        internal override void Created() => _fragmentManager?.Commit(null);
    }

    public class FragmentManager : Java.Lang.Object
    {
        private readonly List<Fragment> _fragments = new List<Fragment>();
        private readonly List<Action> _pending = new List<Action>();
        private readonly FragmentActivity _host;

        internal FragmentManager(FragmentActivity host) => _host = host;

        /// <summary>The fragments now added, in the order they came.</summary>
        public IList<Fragment> Fragments
        {
            get
            {
                lock (_fragments)
                    return _fragments.ToList();
            }
        }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentByTag(string tag)
        {
            lock (_fragments)
                return _fragments.LastOrDefault(f => f.Tag == tag);
        }

        /// <summary>Runs a transaction's operations now, or keeps them until OnCreate has ended (null runs the kept ones).</summary>
        internal void Commit(List<Action> operations)
        {
            List<Action> run;
            lock (_pending)
            {
                if (operations != null)
                    _pending.AddRange(operations);
                if (_host.Creating)
                    return;
                run = _pending.ToList();
                _pending.Clear();
            }
            run.ForEach(o => o());
        }

        internal void Add(Fragment fragment, string tag, ViewGroup container)
        {
            lock (_fragments)
            {
                if (_fragments.Contains(fragment))
                {
                    (fragment as DialogFragment)?.Dialog?.Show();
                    return;
                }
                _fragments.Add(fragment);
            }
            fragment.Attach(_host, this, container, tag);
        }

        internal void Replace(int containerViewId, Fragment fragment, string tag)
        {
            foreach (var old in Fragments.Where(f => f.ContainerId == containerViewId))
                Remove(old);
            var container = _host.FindViewById<ViewGroup>(containerViewId);
            container.RemoveAllViews();
            Add(fragment, tag, container);
        }

        internal void Remove(Fragment fragment)
        {
            lock (_fragments)
                _fragments.Remove(fragment);
            fragment.FragmentManager = null;
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly FragmentManager _manager;
        private readonly List<Action> _operations = new List<Action>();

        internal FragmentTransaction(FragmentManager manager) => _manager = manager;

        public FragmentTransaction Add(Fragment fragment, string tag)
        {
            _operations.Add(() => _manager.Add(fragment, tag, null));
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            _operations.Add(() => _manager.Replace(containerViewId, fragment, null));
            return this;
        }

        public int Commit()
        {
            _manager.Commit(_operations);
            return 0;
        }
    }

    /// <summary>Makes each page's fragment once (GetItem) and adds it to the pager under its own tag.</summary>
    public abstract class FragmentPagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        private readonly FragmentManager _manager;

        protected FragmentPagerAdapter(FragmentManager fm) => _manager = fm;

        public abstract Fragment GetItem(int position);

        public override object InstantiateItem(ViewGroup container, int position)
        {
            var tag = "android:switcher:" + container.Id + ":" + position;
            var fragment = _manager.FindFragmentByTag(tag);
            if (fragment == null)
                _manager.Add(fragment = GetItem(position), tag, container);
            return fragment;
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
    }
}

namespace AndroidX.Core.Content
{
    public static class FileProvider
    {
        /// <summary>A content URI whose path is the file's real path (so ContentResolver can open it).</summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
            => Android.Net.Uri.Parse("content://" + authority + file.AbsolutePath);
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public virtual string GetPageTitle(int position) => null;

        public abstract object InstantiateItem(ViewGroup container, int position);
    }

    /// <summary>Makes the pages within OffscreenPageLimit of the current one when the adapter or current page is set.</summary>
    public class ViewPager : ViewGroup
    {
        private PagerAdapter _adapter;
        private int _currentItem;

        public ViewPager(Context context) : base(context)
        {
        }

        public int OffscreenPageLimit { get; set; } = 1;

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                Populate();
            }
        }

        public int CurrentItem
        {
            get => _currentItem;
            set
            {
                _currentItem = value;
                Populate();
            }
        }

        private void Populate()
        {
            for (var i = Math.Max(0, _currentItem - OffscreenPageLimit); _adapter != null && i <= Math.Min(_adapter.Count - 1, _currentItem + OffscreenPageLimit); i++)
                _adapter.InstantiateItem(this, i);
        }
    }
}

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public RecyclerView(Context context) : base(context)
        {
        }

        public LayoutManager Layout { get; private set; }

        public void SetLayoutManager(LayoutManager layout) => Layout = layout;

        public abstract class LayoutManager : Java.Lang.Object
        {
        }
    }

    public class GridLayoutManager : RecyclerView.LayoutManager
    {
        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) => SpanCount = spanCount;

        public int SpanCount { get; }
    }
}
