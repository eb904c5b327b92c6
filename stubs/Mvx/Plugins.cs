// Stand-ins for MvvmCross's Json and File plugins (working: Newtonsoft and the real file system) and for the
// Share, Email, PhoneCall and WebBrowser plugins and logging (plain: they print what the app asked for).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MvvmCross.Host;
using Newtonsoft.Json;

namespace MvvmCross.Host
{
    /// <summary>What the app asked of the host (shares, e-mails, calls, pages, dialogs); each entry is also printed.</summary>
    public static class HostLog
    {
        public static List<string> Entries { get; } = new List<string>();

        public static void Write(string entry)
        {
            lock (Entries)
                Entries.Add(entry);
            Console.WriteLine(entry);
        }
    }
}

namespace MvvmCross.Base
{
    public interface IMvxJsonConverter
    {
        string SerializeObject(object toSerialise);
        T DeserializeObject<T>(string inputText);
        object DeserializeObject(Type type, string inputText);
    }
}

namespace MvvmCross.Plugin.Json
{
    public class MvxJsonConverter : MvvmCross.Base.IMvxJsonConverter
    {
        public string SerializeObject(object toSerialise) => JsonConvert.SerializeObject(toSerialise);

        public T DeserializeObject<T>(string inputText) => JsonConvert.DeserializeObject<T>(inputText);

        public object DeserializeObject(Type type, string inputText) => JsonConvert.DeserializeObject(inputText, type);
    }
}

namespace MvvmCross.Plugin.File
{
    public interface IMvxFileStore
    {
        bool Exists(string path);
        void EnsureFolderExists(string folderPath);
        void DeleteFile(string path);
        string NativePath(string path);
        string PathCombine(string items0, string items1);
        bool TryMove(string from, string to, bool overwrite);
        bool TryReadBinaryFile(string path, out byte[] contents);
        void WriteFile(string path, Action<Stream> writeMethod);
        void WriteFile(string path, IEnumerable<byte> contents);
    }

    /// <summary>Relative paths are under the app's data folder, as on the device.</summary>
    public class MvxFileStore : IMvxFileStore
    {
        private readonly string _root;

        public MvxFileStore(string root = null) => _root = root ?? Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);

        public string NativePath(string path) => Path.Combine(_root, path);

        public bool Exists(string path) => System.IO.File.Exists(NativePath(path));

        public void EnsureFolderExists(string folderPath) => Directory.CreateDirectory(NativePath(folderPath));

        public void DeleteFile(string path) => System.IO.File.Delete(NativePath(path));

        public string PathCombine(string items0, string items1) => Path.Combine(items0, items1);

        public bool TryMove(string from, string to, bool overwrite)
        {
            try
            {
                System.IO.File.Move(NativePath(from), NativePath(to), overwrite);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        public bool TryReadBinaryFile(string path, out byte[] contents)
        {
            contents = Exists(path) ? System.IO.File.ReadAllBytes(NativePath(path)) : null;
            return contents != null;
        }

        public void WriteFile(string path, Action<Stream> writeMethod)
        {
            using (var stream = System.IO.File.Create(NativePath(path)))
                writeMethod(stream);
        }

        public void WriteFile(string path, IEnumerable<byte> contents) => System.IO.File.WriteAllBytes(NativePath(path), contents.ToArray());
    }
}

namespace MvvmCross.Plugin.Share
{
    public interface IMvxShareTask
    {
        void ShareShort(string text);
    }

    public class MvxShareTask : IMvxShareTask
    {
        public void ShareShort(string text) => HostLog.Write("[share] " + text);
    }
}

namespace MvvmCross.Plugin.Email
{
    public interface IMvxComposeEmailTask
    {
        void ComposeEmail(string to, string cc = null, string subject = null, string body = null, bool isHtml = false, string dialogTitle = null);
    }

    public class MvxComposeEmailTask : IMvxComposeEmailTask
    {
        public void ComposeEmail(string to, string cc = null, string subject = null, string body = null, bool isHtml = false, string dialogTitle = null)
            => HostLog.Write($"[e-mail] to {to} cc {cc}: {subject}\n{body}");
    }
}

namespace MvvmCross.Plugin.PhoneCall
{
    public interface IMvxPhoneCallTask
    {
        void MakePhoneCall(string name, string number);
    }

    public class MvxPhoneCallTask : IMvxPhoneCallTask
    {
        public void MakePhoneCall(string name, string number) => HostLog.Write($"[call] {name} {number}");
    }
}

namespace MvvmCross.Plugin.WebBrowser
{
    public interface IMvxWebBrowserTask
    {
        void ShowWebPage(string url);
    }

    public class MvxWebBrowserTask : IMvxWebBrowserTask
    {
        public void ShowWebPage(string url) => HostLog.Write("[browser] " + url);
    }
}

namespace MvvmCross.Logging
{
    public interface IMvxLog
    {
        void Trace(string message);
        void Debug(string message);
    }

    public interface IMvxLogProvider
    {
        IMvxLog GetLogFor(string name);
    }

    public class MvxConsoleLog : IMvxLog, IMvxLogProvider
    {
        public void Trace(string message) => Console.Error.WriteLine("[trace] " + message);

        public void Debug(string message) => Console.Error.WriteLine("[debug] " + message);

        public IMvxLog GetLogFor(string name) => this;
    }
}
