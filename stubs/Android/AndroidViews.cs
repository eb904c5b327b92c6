// Stands in for Android.Views (View, ViewGroup, LayoutInflater, menus, Window) and Android.Views.InputMethods.
// A view tree is plain objects: FindViewById(id) returns the view of that id below this one, making it (of the asked
// type) on first ask and keeping it, so later asks get the same object. Click is raised with PerformClick().
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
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

        public int Width => Context?.Resources.DisplayMetrics.WidthPixels ?? 1080;

        public int Height => 1920;

        public IBinder WindowToken => null;

        public event EventHandler Click;

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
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

    public class LayoutInflater : Java.Lang.Object
    {
        private readonly Context _context;

        public LayoutInflater(Context context) => _context = context;

        /// <summary>Makes the layout's root view; its views come on first FindViewById.</summary>
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = new ViewGroup(_context) { LayoutResourceId = resource };
            if (root != null && attachToRoot)
                root.AddView(view);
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

    /// <summary>Notes which menu resources were inflated into a HostMenu; items are picked by id (HostMenuItem).</summary>
    public class MenuInflater : Java.Lang.Object
    {
        public void Inflate(int menuRes, IMenu menu) => (menu as HostMenu)?.Inflated.Add(menuRes);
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
