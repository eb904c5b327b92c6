// Stands in for Google.Android.Material: Snackbar (prints through HostLog) and TabLayout (tabs follow the pager's pages).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using AndroidX.ViewPager.Widget;
using MvvmCross.Host;

namespace Google.Android.Material.Snackbar
{
    public class Snackbar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        private readonly string _text;
        private string _action = "";

        private Snackbar(string text) => _text = text;

        public static Snackbar Make(View view, string text, int duration) => new Snackbar(text);

        public Snackbar SetAction(string text, Action<View> clickHandler)
        {
            _action = " [" + text + "]";
            return this;
        }

        public void Show() => HostLog.Write("[snackbar] " + _text + _action);

        public void Dismiss()
        {
        }
    }
}

namespace Google.Android.Material.Tabs
{
    public class TabLayout : ViewGroup
    {
        private readonly List<Tab> _tabs = new List<Tab>();
        private ViewPager _pager;

        public TabLayout(Context context) : base(context)
        {
        }

        public int SelectedTabPosition { get; private set; }

        public void SetupWithViewPager(ViewPager viewPager)
        {
            _pager = viewPager;
            _tabs.Clear();
            var adapter = viewPager?.Adapter;
            for (var i = 0; adapter != null && i < adapter.Count; i++)
                _tabs.Add(new Tab(this, i, adapter.GetPageTitle(i)));
            SelectedTabPosition = viewPager?.CurrentItem ?? 0;
        }

        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;

        /// <summary>Stand-in: the tab titles, in order.</summary>
        public IList<string> TabTitles => _tabs.Select(t => t.Text).ToList();

        public class Tab : Java.Lang.Object
        {
            private readonly TabLayout _parent;

            internal Tab(TabLayout parent, int position, string text)
            {
                _parent = parent;
                Position = position;
                Text = text;
            }

            public int Position { get; }

            public string Text { get; }

            public void Select()
            {
                _parent.SelectedTabPosition = Position;
                if (_parent._pager != null)
                    _parent._pager.CurrentItem = Position;
            }
        }
    }
}
