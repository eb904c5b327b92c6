global using System;
global using System.Collections.Generic;
global using System.IO;
global using System.Linq;
global using System.Threading;
global using MvvmCross;
global using MvvmCross.Host;
global using TalsaRo.Core;
global using TalsaRo.Core.Entities;
global using TalsaRo.Core.Helpers;
global using TalsaRo.Core.Services;
global using TalsaRo.Core.ViewModels;
global using TalsaRo.Example;
global using Xunit;
global using static TalsaRo.Tests.AppScreens;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.Views;
using TalsaRo.Droid;

namespace TalsaRo.Tests
{
    /// <summary>What the [Collection("App")] tests do to the app as the example starts it: start it, open and wait for screens, answer its questions.</summary>
    internal static class AppScreens
    {
        static readonly string[] BusyFlags = { "IsBusy", "Loading", "IsBusyInMaturity", "IsBusyInHealth", "IsBusyInEarlyDeath", "IsBusyInPermanentDisability", "IsBusyInUnitLink", "ProgressVisible" };

        /// <summary>The questions answered since the last FreshStart.</summary>
        public static int Asked { get; private set; }

        /// <summary>Starts the app on a fresh install: the first-run copy makes both databases again.</summary>
        public static void FreshStart()
        {
            foreach (var name in new[] { Constants.DBNAME, Constants.DBDATANAME })
                File.Delete(Path.Combine(ExampleApp.DataFolder, name));
            ExampleApp.Start();
            Asked = 0;
        }

        /// <summary>The user's answer to every question (confirm, OTP) the app asks from now on.</summary>
        public static void Answer(string answer) => ((HostUserDialogs)UserDialogs.Instance).Answer = q => { Asked++; return answer; };

        /// <summary>The home menu entry opened, once its screen is shown.</summary>
        public static T Menu<T>(int id)
        {
            ExampleApp.Home.DoMenuCommand.Execute(Mvx.Resolve<IMenuService>().GetById(id));
            return Shown<T>();
        }

        /// <summary>The current screen once it is a T and the work its command started on a worker thread is done (no busy flag set).</summary>
        public static T Shown<T>() => Until(() => ExampleApp.Current is T t && !Busy(t) ? t : default);

        public static T Until<T>(Func<T> get)
        {
            // Like Android's main thread, run the work posted since (a list's layout) between looks.
            for (var i = 0; i < 600 && Posted(get) == null; i++)
                Thread.Sleep(50);
            return Assert.IsType<T>(get());
        }

        static T Posted<T>(Func<T> get)
        {
            AndroidHost.RunPosted();
            return get();
        }

        public static bool Busy(object vm) => BusyFlags.Any(n => vm.GetType().GetProperty(n)?.GetValue(vm) is true);

        /// <summary>The user picks an item of the current screen's options menu.</summary>
        public static void Option(int id) => ExampleApp.View.OnOptionsItemSelected(new HostMenuItem(id));

        /// <summary>The user taps the view of that id on the current screen.</summary>
        public static void Click(int id) => AndroidHost.Views(AndroidHost.Current).Single(v => v.Id == id).PerformClick();

        /// <summary>The user taps the check box on each row of the current screen's list of items that shows a matching item.</summary>
        public static void Tick<T>(IList<T> items, Func<T, bool> which)
        {
            var list = AndroidHost.Views(ExampleApp.View).OfType<MvxListView>().Single(l => l.ItemsSource == items);
            for (var i = 0; i < items.Count; i++)
                if (which(items[i]))
                    list.Rows[i].FindViewById<CheckBox>(Resource.Id.chkSelected).PerformClick();
        }

        /// <summary>The words a PDF shows, read back through its ToUnicode maps (text drawn as glyph ids).</summary>
        public static string PdfText(string path)
        {
            var streams = Regex.Matches(Encoding.Latin1.GetString(File.ReadAllBytes(path)), "stream\r?\n(.*?)\r?\nendstream", RegexOptions.Singleline).Select(m =>
            {
                try { return new StreamReader(new ZLibStream(new MemoryStream(Encoding.Latin1.GetBytes(m.Groups[1].Value)), CompressionMode.Decompress), Encoding.Latin1).ReadToEnd(); }
                catch (InvalidDataException) { return ""; }
            }).ToList();
            var map = streams.SelectMany(s => Regex.Matches(s, "<(\\w{4})><\\w{4}><(\\w{4})>")).GroupBy(m => m.Groups[1].Value).ToDictionary(g => g.Key, g => (char)Convert.ToInt32(g.First().Groups[2].Value, 16));
            return string.Join(" ", streams.SelectMany(s => Regex.Matches(s, "<(\\w+)> Tj")).Select(m => string.Concat(m.Groups[1].Value.Chunk(4).Select(c => map[new string(c)]))));
        }
    }
}
