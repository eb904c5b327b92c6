// Stands in for Android.Views (View, ViewGroup, LayoutInflater, menus, Window) and Android.Views.InputMethods.
// A view tree is plain objects, made from the layout's XML: FindViewById(id) returns the view of that id below this one,
// making it (of the asked type) on first ask when the layout has none, and keeping it. Click is raised with PerformClick().
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Host;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        private static readonly object Tree = new object();
        private readonly List<View> _children = new List<View>();
        private View _parent;

        public View(Context context) => Context = context;

        public Context Context { get; }

        public int Id { get; set; }

        /// <summary>Stand-in: the layout resource this view was inflated from (0 for views made by FindViewById).</summary>
        public int LayoutResourceId { get; internal set; }

        public bool IsFocused { get; private set; }

        /// <summary>Stand-in: MvvmCross's "Visible" binding target of every view (false: the view is gone).</summary>
        public bool Visible { get; set; } = true;

        public int Width => Context?.Resources.DisplayMetrics.WidthPixels ?? 1080;

        public int Height => 1920;

        public IBinder WindowToken => null;

        public event EventHandler Click;

        internal readonly List<MvxBinding> BindingList = new List<MvxBinding>();

        /// <summary>Stand-in: what the view's bindings reach, for a host to find the control that binds a name: the target
        /// property, the object on the source path that holds the bound property, and that property's name.</summary>
        public IEnumerable<(string Target, object Source, string Property)> Bindings => BindingList.Select(b => b.Bound).ToList();

        /// <summary>Stand-in: raised when the user changes a value the view shows (a check box ticked), for a two-way binding.</summary>
        internal event Action<string> ValueChanged;

        public virtual bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        internal void OnValueChanged(string property) => ValueChanged?.Invoke(property);

        /// <summary>Stand-in: the view's own attributes of its layout element, read after its children are made.</summary>
        internal virtual void Inflated(XElement element)
        {
        }

        /// <summary>Stand-in: this view and all below it.</summary>
        internal IEnumerable<View> ViewTree()
        {
            List<View> children;
            lock (Tree)
                children = _children.ToList();
            return new[] { this }.Concat(children.SelectMany(c => c.ViewTree()));
        }

        public bool RequestFocus() => IsFocused = true;

        public void Draw(Canvas canvas)
        {
        }

        public View FindViewById(int id) => FindViewById<View>(id);

        public T FindViewById<T>(int id) where T : View
        {
            lock (Tree)
            {
                var found = Find(id);
                if (found is T view)
                    return view;
                view = (T)Activator.CreateInstance(typeof(T), Context);
                view.Id = id;
                if (found == null)
                {
                    AddChild(view);
                    return view;
                }
                // Asked for as a more specific type than it was made: the new view takes its place.
                var siblings = found._parent._children;
                siblings[siblings.IndexOf(found)] = view;
                view._parent = found._parent;
                foreach (var child in found._children)
                    view.AddChild(child);
                return view;
            }
        }

        private View Find(int id)
        {
            foreach (var child in _children)
            {
                if (child.Id == id)
                    return child;
                var found = child.Find(id);
                if (found != null)
                    return found;
            }
            return null;
        }

        internal void AddChild(View child)
        {
            lock (Tree)
            {
                child._parent?._children.Remove(child);
                child._parent = this;
                _children.Add(child);
            }
        }

        internal void ClearChildren()
        {
            lock (Tree)
                _children.Clear();
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }

        public void AddView(View child) => AddChild(child);

        public void RemoveAllViews() => ClearChildren();
    }

    /// <summary>Makes a layout's views from its XML: each element a view of the stand-in type of that name (else a
    /// ViewGroup), its android:id the view's Id. With a binding context, the MvxBind attributes bind the views to it.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        internal static readonly XNamespace AndroidNamespace = "http://schemas.android.com/apk/res/android";
        internal static readonly XNamespace AppNamespace = "http://schemas.android.com/apk/res-auto";
        private static readonly Dictionary<string, Type> ViewTypes = typeof(View).Assembly.GetTypes()
            .Where(t => typeof(View).IsAssignableFrom(t) && t.GetConstructor(new[] { typeof(Context) }) != null)
            .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());
        private readonly Context _context;

        public LayoutInflater(Context context) => _context = context;

        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Inflate(resource, root, attachToRoot, null);

        internal View Inflate(int resource, ViewGroup root, bool attachToRoot, MvxBindingContext binding)
        {
            var xml = _context.Resources.Xml("layout", resource)?.Root;
            var view = xml == null ? new ViewGroup(_context) : Make(xml, binding);
            view.LayoutResourceId = resource;
            if (root != null && attachToRoot)
                root.AddView(view);
            return view;
        }

        private View Make(XElement element, MvxBindingContext binding)
        {
            var name = element.Name.LocalName;
            var view = (View)Activator.CreateInstance(ViewTypes.GetValueOrDefault(name.Substring(name.LastIndexOf('.') + 1), typeof(ViewGroup)), _context);
            var id = (string)element.Attribute(AndroidNamespace + "id");
            if (id != null)
                view.Id = _context.Resources.GetIdentifier(id.Substring(id.IndexOf('/') + 1), "id", null);
            foreach (var child in element.Elements())
                view.AddChild(Make(child, binding));
            view.Inflated(element);
            binding?.Bind(view, (string)element.Attribute(AppNamespace + "MvxBind"));
            return view;
        }

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
    }

    public interface IMenu
    {
    }

    public interface IMenuItem
    {
        int ItemId { get; }
    }

    /// <summary>Notes which menu resources were inflated into a HostMenu, and their items; items are picked by id (HostMenuItem).</summary>
    public class MenuInflater : Java.Lang.Object
    {
        public void Inflate(int menuRes, IMenu menu)
        {
            if (!(menu is HostMenu host))
                return;
            host.Inflated.Add(menuRes);
            var resources = Android.App.Application.Context.Resources;
            foreach (var item in resources.Xml("menu", menuRes)?.Root.Descendants("item") ?? Enumerable.Empty<XElement>())
            {
                var name = ((string)item.Attribute(LayoutInflater.AndroidNamespace + "id"))?.Split('/').Last();
                host.Items.Add(new HostMenuItem(resources.GetIdentifier(name, "id", null)) { Name = name, Title = (string)item.Attribute(LayoutInflater.AndroidNamespace + "title") });
            }
        }
    }

    public enum WindowFeatures
    {
        NoTitle = 1
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 128
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);
    }
}

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        None = 0,
        ImplicitOnly = 1
    }

    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;
    }
}
