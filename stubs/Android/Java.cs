// Stands in for Xamarin.Android's Java.Lang.Object, IllegalArgumentException and Java.IO.File/FileWriter: plain .NET objects over the real file system.
using System;
using System.IO;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class IllegalArgumentException : Exception
    {
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) => AbsolutePath = System.IO.Path.GetFullPath(path);

        public File(string parent, string child) : this(System.IO.Path.Combine(parent, child))
        {
        }

        public string AbsolutePath { get; }

        public string Path => AbsolutePath;

        public bool Exists() => System.IO.File.Exists(Path) || Directory.Exists(Path);

        public bool Mkdir() => !Exists() && Directory.Exists(System.IO.Path.GetDirectoryName(Path)) && Directory.CreateDirectory(Path) != null;

        public bool Mkdirs() => !Exists() && Directory.CreateDirectory(Path) != null;

        public bool CreateNewFile()
        {
            if (Exists())
                return false;
            System.IO.File.Create(Path).Dispose();
            return true;
        }

        public bool SetReadable(bool readable, bool ownerOnly) => true;

        public override string ToString() => Path;
    }

    /// <summary>Writes the file afresh, as Java's FileWriter(File) does.</summary>
    public class FileWriter : Java.Lang.Object
    {
        private readonly StreamWriter _writer;

        public FileWriter(File file) => _writer = new StreamWriter(file.Path, false);

        public FileWriter Append(string text)
        {
            _writer.Write(text);
            return this;
        }

        public void Flush() => _writer.Flush();

        public void Close() => _writer.Dispose();
    }
}
