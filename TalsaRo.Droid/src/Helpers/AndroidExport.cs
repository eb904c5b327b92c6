/*
 * Copies files between app storage and shared storage: it exports a local file to the public
 * Downloads folder and copies a content URI into a local file. Export picks its route by the OS
 * major version. Below 10 it writes straight into the external Downloads directory, which
 * IsPermissionNeeded reports as needing storage permission. From 10 on it inserts a MediaStore
 * Downloads entry and streams into it. Export errors come back as false, while CopyFileToCache
 * lets exceptions reach its caller.
 */
using System;
using System.IO;
using Android;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Provider;
using Plugin.CurrentActivity;
using Xamarin.Essentials;
using Path = System.IO.Path;

namespace TalsaRo.Droid.Helpers
{
    public class AndroidExport
    {
        /// <summary>
        /// Uses the same version check as ExportFile, so permission is asked for only on the
        /// direct-file route.
        /// </summary>
        public bool IsPermissionNeeded()
        {
            if (DeviceInfo.Version.Major < 10)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both branches open sourcePath as a file.
        /// Failures return false rather than throwing.
        /// </summary>
        public bool ExportFile(string sourcePath, string filename)
        {
            // Android 10 is API 29, so major version 9 takes the direct write and 10 or higher
            // takes MediaStore.
            if (DeviceInfo.Version.Major < 10)
            {
                return WriteAPI28AndBelow(sourcePath, filename);
            }
            else
            {
                return WriteAPI29AndAbove(sourcePath, filename);
            }
        }

        [Android.Annotation.TargetApi(Value = 28)]
        bool WriteAPI28AndBelow(string source, string target){
            // For a target of "a.db" the path is <external root>/Download/a.db.
            string sdCardPath = Path.Combine(Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, Android.OS.Environment.DirectoryDownloads), target);
            
            var file = new FileInfo(sdCardPath);
            // An existing file with that name is removed first; if the delete fails, the export
            // stops with false.
            if (file.Exists)
            {
                try
                {
                    file.Delete();
                }
                catch (System.Exception)
                {
                    return false;
                }
                
            }
            byte[] content;
            try
            {
                using (FileStream res = System.IO.File.Open(source, FileMode.Open))
                {
                    using (MemoryStream read = new MemoryStream())
                    {
                        // The whole source is read into memory as raw bytes before the target is
                        // opened.
                        res.CopyTo(read);
                        content = read.ToArray();
                    }
                }
            }
            catch (System.Exception)
            {
                return false;
            }
            try
            {
                using (var writer = new FileStream(sdCardPath, FileMode.Create))
                {
                    writer.Write(content, 0, content.Length);
                    writer.Close();
                    writer.DisposeAsync();
                }
            }
            catch (System.Exception)
            {
                return false;
            }
            
            return true;
        }

        private bool WriteAPI29AndAbove(string source, string filename)
        {
            // For "report.csv" fname is "report", used as the display name, while Title keeps the
            // full name.
            string fname = Path.ChangeExtension(filename, null);

            var contentValues = new ContentValues();
            var resolver = CrossCurrentActivity.Current.AppContext.ContentResolver;
            contentValues.Put(MediaStore.MediaColumns.Title, filename);
            contentValues.Put(MediaStore.MediaColumns.MimeType, "application/octet-stream");
            contentValues.Put(MediaStore.MediaColumns.DisplayName, fname);
            Android.Net.Uri uriSaveMessage;

            try
            {
                // Insert returns the URI of the new Downloads row that the output stream is opened
                // on.
                uriSaveMessage = resolver.Insert(MediaStore.Downloads.ExternalContentUri, contentValues);
            }
            catch (System.Exception)
            {
                return false;
            }
            
            Stream stream;
            try
            {
                stream = resolver.OpenOutputStream(uriSaveMessage);
                BinaryReader br = null;

                try
                {
                    br = new BinaryReader(System.IO.File.OpenRead(source));
                    // The source is copied in chunks of 1024 bytes; ReadBytes returns an empty
                    // array at end of file, which ends the loop.
                    byte[] buffer = br.ReadBytes(1024);

                    while (buffer != null && buffer.Length > 0)
                    {
                        //Write buffer stream
                        stream.Write(buffer, 0, buffer.Length);
                        buffer = br.ReadBytes(1024);
                    }
                }
                catch (System.Exception ex)
                {
                    // The rethrown exception reaches the outer catch and becomes false after the
                    // finally block closes both streams.
                    throw new Exception(ex.Message);
                }
                finally
                {
                    if (br != null)
                    {
                        br.Close();
                        br.Dispose();
                    }

                    // close the stream
                    stream.Close();
                    stream.Dispose();
                }
                
            }
            catch (System.Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the content at uri into the local file tempFileName, replacing any existing file.
        /// It returns nothing, and it passes I/O exceptions on to the caller after closing both
        /// streams.
        /// </summary>
        public void CopyFileToCache(Android.Net.Uri uri, string tempFileName)
        {

            BinaryWriter bw = null;
            Stream inputStream = CrossCurrentActivity.Current.AppContext.ContentResolver.OpenInputStream(uri);

            try
            {
                // delete file first if it exists
                if (System.IO.File.Exists(tempFileName))
                {
                    System.IO.File.Delete(tempFileName);
                }

                byte[] bytes = new byte[1024];
                // OpenWrite does not truncate, which is why an existing file is deleted first;
                // otherwise a shorter copy would leave old bytes at the end.
                bw = new BinaryWriter(System.IO.File.OpenWrite(tempFileName));

                int read;
                // Only the bytes actually read are written, so a final partial chunk of 300 bytes
                // writes 300, not 1024.
                while ((read = inputStream.Read(bytes, 0, bytes.Length)) > 0)
                {
                    bw.Write(bytes, 0, read);
                }

                bw.Flush();
            }
            finally
            {
                // close the stream
                if (inputStream != null)
                {
                    inputStream.Close();
                    inputStream.Dispose();
                }

                if (bw != null)
                {
                    bw.Close();
                    bw.Dispose();
                }
            }
        }
    }
}
