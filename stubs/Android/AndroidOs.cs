// Stands in for Android.OS (Bundle, Build, Environment), Android.Runtime, Android.Util, Android.Net.Uri,
// Android.Provider.MediaStore, Android.Text, Android.Content.Res.Resources, Android.Manifest and Android.Resource.
// Storage folders are real folders under the Personal folder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Android.OS
{
    public interface IBinder
    {
    }

    public class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public void PutString(string key, string value) => Values[key] = value;

        public string GetString(string key) => Get(key) as string;

        public bool GetBoolean(string key, bool defaultValue = false) => Get(key) is bool b ? b : defaultValue;

        public object Get(string key) => Values.TryGetValue(key, out var value) ? value : null;

        public override string ToString() => string.Join(", ", Values.Select(v => v.Key + "=" + (v.Value is Array a ? string.Join(";", a.Cast<object>()) : v.Value)));
    }

    public enum BuildVersionCodes
    {
        M = 23,
        Q = 29
    }

    /// <summary>The host is an Android 10 phone.</summary>
    public static class Build
    {
        public static string Model { get; set; } = "Stand-in";

        public static string Manufacturer { get; set; } = "Stand-in";

        public static string Device { get; set; } = "standin";

        public static string Product { get; set; } = "standin";

        public static class VERSION
        {
            public static string Release { get; set; } = "10";

            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Q;
        }
    }

    public static class Environment
    {
        public const string MediaMounted = "mounted";

        public static string DirectoryDownloads => "Download";

        public static string ExternalStorageState => MediaMounted;

        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(Folder("sdcard"));

        /// <summary>A real folder under the Personal folder (the app's data folder).</summary>
        internal static string Folder(string name)
        {
            var path = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), name);
            System.IO.Directory.CreateDirectory(path);
            return path;
        }
    }
}

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.Annotation
{
    public class TargetApiAttribute : Attribute
    {
        public int Value { get; set; }
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; } = 1080;

        public float Density { get; set; } = 2.625f;
    }

    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            Console.Error.WriteLine($"[debug] {tag}: {msg}");
            return 0;
        }
    }
}

namespace Android.Net
{
    /// <summary>file:// and content://authority URIs carry a real file path (Path) that ContentResolver opens.</summary>
    public class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text) => _text = text;

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        public string Path
        {
            get
            {
                if (!_text.Contains("://"))
                    return _text.StartsWith("/") ? _text : null;
                var rest = _text.Substring(_text.IndexOf("://") + 3);
                return rest.Contains("/") ? rest.Substring(rest.IndexOf('/')) : "/";
            }
        }

        public override string ToString() => _text;
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public static class MediaColumns
        {
            public const string Title = "title";
            public const string MimeType = "mime_type";
            public const string DisplayName = "_display_name";
        }

        /// <summary>Inserted downloads go to the Download folder of the external storage.</summary>
        public static class Downloads
        {
            public static Android.Net.Uri ExternalContentUri
                => Android.Net.Uri.Parse("content://media" + System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, Android.OS.Environment.DirectoryDownloads));
        }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassText = 1,
        TextVariationPassword = 128
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        private static readonly Dictionary<string, Type> ResourceTypes = new Dictionary<string, Type>();
        private static readonly Dictionary<(string, int), XDocument> ResourceXml = new Dictionary<(string, int), XDocument>();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        /// <summary>Reads the id from the app's generated Resource class (e.g. Resource.Id.edtName); 0 when absent.</summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            var field = ResourceType(char.ToUpperInvariant(defType[0]) + defType.Substring(1))?.GetField(name ?? "");
            return field == null ? 0 : (int)field.GetValue(null);
        }

        /// <summary>Stand-in: the XML of a layout or menu resource (its field in the app's Resource class, lower-cased as
        /// aapt names its file), embedded in the app's assembly as Resources/&lt;kind&gt;/&lt;name&gt;.xml; null when absent.</summary>
        internal XDocument Xml(string kind, int id)
        {
            lock (ResourceXml)
            {
                if (!ResourceXml.TryGetValue((kind, id), out var xml))
                {
                    var type = ResourceType(char.ToUpperInvariant(kind[0]) + kind.Substring(1));
                    var name = type?.GetFields().FirstOrDefault(f => f.IsLiteral && (int)f.GetValue(null) == id)?.Name.ToLowerInvariant();
                    using (var stream = name == null ? null : type.Assembly.GetManifestResourceStream($"Resources/{kind}/{name}.xml"))
                        ResourceXml[(kind, id)] = xml = stream == null ? null : XDocument.Load(stream);
                }
                return xml;
            }
        }

        private static Type ResourceType(string kind)
        {
            lock (ResourceTypes)
            {
                if (!ResourceTypes.TryGetValue(kind, out var type))
                {
                    type = AppDomain.CurrentDomain.GetAssemblies()
                        .Where(a => !a.IsDynamic && !a.GetName().Name.StartsWith("System") && !a.GetName().Name.StartsWith("Microsoft"))
                        .Select(a => Types(a).FirstOrDefault(t => t.Name == "Resource" && t.Namespace != "Android")?.GetNestedType(kind))
                        .FirstOrDefault(t => t != null);
                    if (type != null)
                        ResourceTypes[kind] = type;
                }
                return type;
            }
        }

        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }

    /// <summary>The framework's own resource ids that the app names.</summary>
    public static class Resource
    {
        public static class Id
        {
            public const int Content = 0x01020002;
        }

        public static class Style
        {
            public const int ThemeHoloLightDialog = 16973939;
        }

        public static class Layout
        {
            public const int SimpleListItem1 = 0x01090003;
        }
    }
}
