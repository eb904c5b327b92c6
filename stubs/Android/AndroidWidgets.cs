// Stands in for Android.Widget (text, buttons, images, layouts, lists, Toast), Android.Webkit.WebView and
// Android.Graphics (Bitmap writes real PNG files). Toasts and pages print through HostLog.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using MvvmCross.Host;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public virtual string Text { get; set; }

        public InputTypes InputType { get; set; }
    }

    /// <summary>Text the user types (Text set) is reported, for a two-way binding.</summary>
    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }

        public override string Text
        {
            get => base.Text;
            set
            {
                base.Text = value;
                OnValueChanged(nameof(Text));
            }
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    /// <summary>A tap (PerformClick) ticks or unticks it, as on Android.</summary>
    public class CheckBox : Button
    {
        private bool _checked;

        public CheckBox(Context context) : base(context)
        {
        }

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                OnValueChanged(nameof(Checked));
            }
        }

        public override bool PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
            return true;
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public Bitmap Bitmap { get; private set; }

        public int ImageResourceId { get; private set; }

        public void SetImageBitmap(Bitmap bm) => Bitmap = bm;

        public void SetImageResource(int resId) => ImageResourceId = resId;
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }

    public enum ScrollState
    {
        Idle,
        TouchScroll,
        Fling
    }

    public class AbsListView : ViewGroup
    {
        private IOnScrollListener _listener;

        public AbsListView(Context context) : base(context)
        {
        }

        /// <summary>Stand-in: the rows a screen shows at once.</summary>
        public const int VisibleRows = 10;
        private bool _scrollPosted;

        /// <summary>As on Android, the listener hears at once where the list stands.</summary>
        public void SetOnScrollListener(IOnScrollListener l)
        {
            _listener = l;
            Scroll(0, Math.Min(ItemCount, VisibleRows), ItemCount);
        }

        /// <summary>Stand-in for the user scrolling the list to show rows first..first+visible of total.</summary>
        public void Scroll(int firstVisibleItem, int visibleItemCount, int totalItemCount)
            => _listener?.OnScroll(this, firstVisibleItem, visibleItemCount, totalItemCount);

        internal virtual int ItemCount => 0;

        /// <summary>After the items change, the next layout tells the listener of the first screenful, once.</summary>
        internal void ScrollLater()
        {
            lock (this)
            {
                if (_scrollPosted)
                    return;
                _scrollPosted = true;
            }
            AndroidHost.Post(() =>
            {
                lock (this)
                    _scrollPosted = false;
                Scroll(0, Math.Min(ItemCount, VisibleRows), ItemCount);
            });
        }

        public interface IOnScrollListener
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
            void OnScrollStateChanged(AbsListView view, ScrollState scrollState);
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context)
        {
        }

        public IListAdapter Adapter { get; set; }

        internal override int ItemCount => Adapter?.Count ?? 0;

        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;

        public event EventHandler<AdapterView.ItemLongClickEventArgs> ItemLongClick;

        /// <summary>Stand-in for the user tapping the row at position.</summary>
        public void PerformItemClick(int position) => ItemClick?.Invoke(this, new AdapterView.ItemClickEventArgs(position));

        /// <summary>Stand-in for the user pressing the row at position and holding it.</summary>
        public void PerformItemLongClick(int position) => ItemLongClick?.Invoke(this, new AdapterView.ItemLongClickEventArgs(position));
    }

    public static class AdapterView
    {
        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(int position) => Position = position;

            public int Position { get; }
        }

        public class ItemLongClickEventArgs : ItemClickEventArgs
        {
            public ItemLongClickEventArgs(int position) : base(position)
            {
            }

            public bool Handled { get; set; } = true;
        }
    }

    public interface IListAdapter
    {
        int Count { get; }
    }

    /// <summary>Keeps its rows (Items) for the host to show.</summary>
    public class ArrayAdapter<T> : Java.Lang.Object, IListAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) => Items = objects;

        public IList<T> Items { get; }

        public int Count => Items.Count;
    }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context context) : base(context)
        {
        }
    }

    public enum ToastLength
    {
        Short,
        Long
    }

    public class Toast : Java.Lang.Object
    {
        private readonly string _text;

        private Toast(string text) => _text = text;

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        public void Show() => HostLog.Write("[toast] " + _text);
    }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; }
    }

    public class WebView : ViewGroup
    {
        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();

        public void SetInitialScale(int scaleInPercent)
        {
        }

        public void LoadUrl(string url) => HostLog.Write("[web] " + url);

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
            => HostLog.Write($"[web] {mimeType} page of {data?.Length ?? 0} characters");
    }
}

namespace Android.Graphics
{
    /// <summary>Keeps decoded image bytes; a made bitmap is a blank white image of its size, written as a real PNG.</summary>
    public class Bitmap : Java.Lang.Object
    {
        private readonly byte[] _encoded;

        internal Bitmap(int width, int height, byte[] encoded)
        {
            Width = width;
            Height = height;
            _encoded = encoded;
        }

        public int Width { get; }

        public int Height { get; }

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height, null);

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var bytes = _encoded ?? BlankPng(Width, Height);
            stream.Write(bytes, 0, bytes.Length);
            return true;
        }

        private static byte[] BlankPng(int width, int height)
        {
            var row = width * 3 + 1;
            var raw = Enumerable.Range(0, row * height).Select(i => (byte)(i % row == 0 ? 0 : 255)).ToArray();
            var data = new MemoryStream();
            using (var zlib = new ZLibStream(data, CompressionLevel.Optimal, true))
                zlib.Write(raw, 0, raw.Length);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            Chunk(png, "IHDR", BigEndian(width).Concat(BigEndian(height)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", data.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (var b in body)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            foreach (var part in new[] { BigEndian(data.Length), body, BigEndian((int)~crc) })
                png.Write(part, 0, part.Length);
        }

        private static byte[] BigEndian(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        public class Config : Java.Lang.Object
        {
            public static Config Argb8888 { get; } = new Config();
        }

        public class CompressFormat : Java.Lang.Object
        {
            public static CompressFormat Png { get; } = new CompressFormat();
        }
    }

    public static class BitmapFactory
    {
        /// <summary>The size is read from a PNG header; other data gives a 0x0 bitmap that still keeps its bytes.</summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            var bytes = data.Skip(offset).Take(length).ToArray();
            int At(int i) => bytes.Length > i + 3 && bytes[1] == 'P' ? bytes[i] << 24 | bytes[i + 1] << 16 | bytes[i + 2] << 8 | bytes[i + 3] : 0;
            return new Bitmap(At(16), At(20), bytes);
        }
    }

    public class Canvas : Java.Lang.Object
    {
        public Canvas(Bitmap bitmap)
        {
        }
    }
}
