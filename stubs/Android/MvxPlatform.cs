// Stands in for MvvmCross's Android platform (MvvmCross.Droid.Support.V7.AppCompat activity, Droid.Support.V4 fragments and
// pager adapter, MvxListView, MvxSpinner, MvxRecyclerView), Plugin.CurrentActivity and Firebase.Iid, plus AndroidHost: the plain
// "Android" that starts activities, records intents and lets a host (the example, a test) drive the screens.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace MvvmCross.Host
{
    /// <summary>The plain Android host. Launch(intent, viewModel) starts an activity of intent.ComponentType (sets its
    /// Intent and view model, runs OnCreate(null), OnStart, OnResume, OnCreateOptionsMenu). Every intent the app starts is
    /// kept in Intents; one naming an app activity launches it, the rest (views, shares, pickers) are printed.</summary>
    public static class AndroidHost
    {
        public static string PackageName { get; set; } = "com.mitevel.ult";

        public static string VersionName { get; set; } = "1.0";

        public static List<Intent> Intents { get; } = new List<Intent>();

        /// <summary>Running activities, the top one last.</summary>
        public static List<Activity> Activities { get; } = new List<Activity>();

        public static Activity Current
        {
            get
            {
                lock (Activities)
                    return Activities.LastOrDefault();
            }
        }

        public static Dialog LastDialog { get; internal set; }

        private static readonly Queue<Action> Posted = new Queue<Action>();

        /// <summary>Raised when an activity has finished (the presenter closes its view model).</summary>
        internal static event Action<Activity> ActivityFinished;

        /// <summary>A new process: no activities, intents or presenters from an earlier start.</summary>
        public static void Reset()
        {
            lock (Activities)
                Activities.Clear();
            lock (Intents)
                Intents.Clear();
            LastDialog = null;
            ActivityFinished = null;
            lock (Posted)
                Posted.Clear();
        }

        /// <summary>Work that Android's main thread does once the current event is handled (a list's layout after its items change).</summary>
        internal static void Post(Action action)
        {
            lock (Posted)
                Posted.Enqueue(action);
        }

        /// <summary>The host runs the posted work, as the main thread's loop does between events.</summary>
        public static void RunPosted()
        {
            while (true)
            {
                Action action;
                lock (Posted)
                {
                    if (Posted.Count == 0)
                        return;
                    action = Posted.Dequeue();
                }
                action();
            }
        }

        /// <summary>The views the activity shows, a shown dialog's first: its dialog fragments' views, its content, its other fragments' views.</summary>
        public static IEnumerable<View> Views(Activity activity)
        {
            var fragments = (activity as FragmentActivity)?.SupportFragmentManager.Fragments ?? new List<Fragment>();
            return fragments.OfType<DialogFragment>().Where(f => f.Dialog?.IsShowing == true).Reverse().Select(f => f.View)
                .Append(activity?.ContentView).Concat(fragments.Select(f => f.View))
                .Where(v => v != null).SelectMany(Views).Distinct();
        }

        /// <summary>The view and all below it (a list's row and its check box).</summary>
        public static IEnumerable<View> Views(View view) => view.ViewTree();

        public static Activity Launch(Intent intent, IMvxViewModel viewModel = null) => Launch(intent, viewModel, null, -1);

        private static Activity Launch(Intent intent, IMvxViewModel viewModel, Activity caller, int requestCode)
        {
            var activity = (Activity)Activator.CreateInstance(intent.ComponentType);
            activity.Intent = intent;
            activity.Caller = caller;
            activity.RequestCode = requestCode;
            if (viewModel != null)
                ((IMvxAndroidView)activity).ViewModel = viewModel;
            lock (Activities)
                Activities.Add(activity);
            HostLog.Write("[activity] " + intent.ComponentType.Name);
            activity.Create();
            return activity;
        }

        internal static void Start(Activity from, Intent intent, int requestCode)
        {
            lock (Intents)
                Intents.Add(intent);
            if (typeof(Activity).IsAssignableFrom(intent.ComponentType))
                Launch(intent, null, from, requestCode);
            else
                HostLog.Write("[intent] " + intent);
        }

        internal static void Finished(Activity activity)
        {
            lock (Activities)
                Activities.Remove(activity);
            HostLog.Write("[activity] " + activity.GetType().Name + " finished");
            if (activity.Caller != null && activity.RequestCode >= 0)
                activity.Caller.DeliverResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
            ActivityFinished?.Invoke(activity);
        }

        /// <summary>An outside activity started for a result (e.g. a document picker) returns.</summary>
        public static void DeliverResult(Activity activity, int requestCode, Result resultCode, Intent data)
            => activity.DeliverResult(requestCode, resultCode, data);

        /// <summary>The options menu the activity made in OnCreateOptionsMenu.</summary>
        public static HostMenu MenuOf(Activity activity) => activity.OptionsMenu as HostMenu;
    }

    public class HostMenu : IMenu
    {
        public List<int> Inflated { get; } = new List<int>();

        /// <summary>The items of the inflated menus.</summary>
        public List<HostMenuItem> Items { get; } = new List<HostMenuItem>();
    }

    /// <summary>A menu item the user picks: activity.OnOptionsItemSelected(new HostMenuItem(Resource.Id.menu_add)).</summary>
    public class HostMenuItem : IMenuItem
    {
        public HostMenuItem(int itemId) => ItemId = itemId;

        public int ItemId { get; }

        /// <summary>The item's id name and title in its menu resource.</summary>
        public string Name { get; set; }

        public string Title { get; set; }
    }
}

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>An activity or fragment with a view model (what AndroidHost and the pager adapter set).</summary>
    public interface IMvxAndroidView
    {
        IMvxViewModel ViewModel { get; set; }
    }
}

namespace MvvmCross.Droid.Support.V7.AppCompat
{
    /// <summary>OnViewModelSet runs inside OnCreate when the view model came first, else when it is set.</summary>
    public class MvxAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity, IMvxAndroidView, IMvxBindingContextOwner
    {
        private bool _created;

        public IMvxBindingContext BindingContext { get; set; } = new MvxBindingContext();

        public IMvxViewModel ViewModel
        {
            get => BindingContext.DataContext as IMvxViewModel;
            set
            {
                BindingContext.DataContext = value;
                if (_created)
                    OnViewModelSet();
            }
        }

        protected virtual void OnViewModelSet()
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            _created = true;
            if (ViewModel != null)
                OnViewModelSet();
        }

        public override void SetContentView(int layoutResID) => SetContentView(this.BindingInflate(layoutResID, null));
    }

    public class MvxAppCompatActivity<TViewModel> : MvxAppCompatActivity where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}

namespace MvvmCross.Droid.Support.V4
{
    public class MvxFragment : Fragment, IMvxAndroidView, IMvxBindingContextOwner
    {
        public IMvxBindingContext BindingContext { get; set; } = new MvxBindingContext();

        public IMvxViewModel ViewModel
        {
            get => BindingContext.DataContext as IMvxViewModel;
            set => BindingContext.DataContext = value;
        }
    }

    public class MvxDialogFragment : DialogFragment, IMvxAndroidView, IMvxBindingContextOwner
    {
        public IMvxBindingContext BindingContext { get; set; } = new MvxBindingContext();

        public IMvxViewModel ViewModel
        {
            get => BindingContext.DataContext as IMvxViewModel;
            set => BindingContext.DataContext = value;
        }
    }

    public class MvxViewPagerFragmentInfo
    {
        public MvxViewPagerFragmentInfo(string title, string tag, Type fragmentType, MvxViewModelRequest request)
        {
            Title = title;
            Tag = tag;
            FragmentType = fragmentType;
            Request = request;
        }

        public string Title { get; }

        public string Tag { get; }

        public Type FragmentType { get; }

        public MvxViewModelRequest Request { get; }
    }

    /// <summary>Each page is a new fragment of its FragmentType, given the request's view model instance.</summary>
    public class MvxFragmentPagerAdapter : FragmentPagerAdapter
    {
        private readonly List<MvxViewPagerFragmentInfo> _fragments;

        public MvxFragmentPagerAdapter(Context context, FragmentManager fragmentManager, IEnumerable<MvxViewPagerFragmentInfo> fragments)
            : base(fragmentManager) => _fragments = fragments.ToList();

        public override int Count => _fragments.Count;

        public override string GetPageTitle(int position) => _fragments[position].Title;

        public override Fragment GetItem(int position)
        {
            var info = _fragments[position];
            var fragment = (Fragment)Activator.CreateInstance(info.FragmentType);
            if (fragment is IMvxAndroidView view && info.Request is MvxViewModelInstanceRequest request)
                view.ViewModel = request.ViewModelInstance;
            return fragment;
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding.Views
{
    /// <summary>Shows ItemsSource as rows made from its item template (local:MvxItemTemplate), each bound to its item; a tap
    /// on a row (PerformItemClick) runs ItemClick with its item, a long press (PerformItemLongClick) ItemLongClick. When the items change, the scroll listener hears of it
    /// once the host's current work is done, as after Android's next layout.</summary>
    public class MvxListView : global::Android.Widget.ListView
    {
        private readonly List<(View Row, MvxBindingContext Binding)> _rows = new List<(View, MvxBindingContext)>();
        private IEnumerable _itemsSource;

        public MvxListView(Context context) : base(context)
        {
            base.ItemClick += (s, e) => ItemClick?.Execute(_itemsSource.Cast<object>().ElementAt(e.Position));
            base.ItemLongClick += (s, e) => ItemLongClick?.Execute(_itemsSource.Cast<object>().ElementAt(e.Position));
        }

        public int ItemTemplateId { get; set; }

        public new ICommand ItemClick { get; set; }

        public new ICommand ItemLongClick { get; set; }

        public IEnumerable ItemsSource
        {
            get => _itemsSource;
            set
            {
                if (_itemsSource is INotifyCollectionChanged old)
                    old.CollectionChanged -= ItemsChanged;
                _itemsSource = value;
                if (value is INotifyCollectionChanged items)
                    items.CollectionChanged += ItemsChanged;
                ItemsChanged(null, null);
            }
        }

        /// <summary>The rows shown, one an item.</summary>
        public IReadOnlyList<View> Rows
        {
            get
            {
                lock (_rows)
                    return _rows.Select(r => r.Row).ToList();
            }
        }

        internal override int ItemCount => _itemsSource?.Cast<object>().Count() ?? 0;

        internal override void Inflated(XElement element)
        {
            var template = ((string)element.Attribute(LayoutInflater.AppNamespace + "MvxItemTemplate"))?.Split('/').Last();
            if (template != null)
                ItemTemplateId = Context.Resources.GetIdentifier(template, "layout", null);
        }

        private void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            lock (_rows)
            {
                _rows.ForEach(r => r.Binding.DataContext = null);
                _rows.Clear();
                foreach (var item in _itemsSource?.Cast<object>().ToList() ?? new List<object>())
                {
                    var binding = new MvxBindingContext { DataContext = item };
                    _rows.Add((new LayoutInflater(Context).Inflate(ItemTemplateId, null, false, binding), binding));
                }
            }
            ScrollLater();
        }
    }

    /// <summary>Shows ItemsSource as its choices; SelectedItem is the one chosen, by the source or by the user (Select),
    /// which writes it back.</summary>
    public class MvxSpinner : ViewGroup
    {
        public MvxSpinner(Context context) : base(context)
        {
        }

        public IEnumerable ItemsSource { get; set; }

        public object SelectedItem { get; set; }

        /// <summary>Stand-in for the user picking the choice at position.</summary>
        public void Select(int position)
        {
            SelectedItem = ItemsSource.Cast<object>().ElementAt(position);
            OnValueChanged(nameof(SelectedItem));
        }
    }
}

namespace MvvmCross.Droid.Support.V7.RecyclerView
{
    public class MvxRecyclerView : AndroidX.RecyclerView.Widget.RecyclerView
    {
        public MvxRecyclerView(Context context) : base(context)
        {
        }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Context AppContext { get; }
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new Implementation();

        private class Implementation : ICurrentActivity
        {
            public Context AppContext => Application.Context;
        }
    }
}

namespace Firebase.Iid
{
    public class FirebaseInstanceIdService : Service
    {
        public virtual void OnTokenRefresh()
        {
        }
    }

    /// <summary>The host has no Firebase; there is no token.</summary>
    public class FirebaseInstanceId : Java.Lang.Object
    {
        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        public string Token => null;
    }
}
