using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Input;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using MvvmCross;
using MvvmCross.Host;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using TalsaRo.Core;
using TalsaRo.Core.Entities;
using TalsaRo.Core.Services;
using TalsaRo.Core.ViewModels;

namespace TalsaRo.Example
{
    /// <summary>
    /// Shows the current screen as text and takes lines: menu &lt;id&gt;, set &lt;property&gt; &lt;value&gt;,
    /// run &lt;command&gt; [argument | list index], select &lt;list&gt; &lt;index&gt;, option &lt;item id&gt;, click &lt;view id | command&gt;,
    /// check &lt;list&gt; &lt;index&gt;, hold &lt;list&gt; &lt;index&gt;, scroll &lt;list&gt; &lt;first row&gt;, wait &lt;seconds&gt;, back, quit.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            ExampleApp.Start();
            Print();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                if (words[0] == "quit")
                    break;
                var started = ExampleApp.Current;
                try
                {
                    if (!Do(words))
                        break;
                }
                catch (Exception ex)
                {
                    while (ex is TargetInvocationException && ex.InnerException != null)
                        ex = ex.InnerException;
                    Console.WriteLine("! " + ex.Message);
                }
                // Like a screen, wait while the view model says it is busy with work it started, and while the one the line
                // started on is (its job may close it and open the next screen); between looks, Android's main thread runs the
                // work posted to it (a list's layout).
                for (var i = 0; i < 1200 && (i == 0 || ExampleLogin.LoggingIn() || new[] { started, ExampleApp.Current }.Any(m => m != null && Properties(m)
                    .Any(p => (p.Name.StartsWith("IsBusy") || p.Name == "Loading" || p.Name == "ProgressVisible") && p.GetValue(m) is true))); i++)
                {
                    AndroidHost.RunPosted();
                    Thread.Sleep(50);
                }
                Print();
            }
        }

        static bool Do(string[] w)
        {
            var vm = ExampleApp.Current;
            // A user reaches only what a control of the screen binds, and sets only what one takes (a field's text, a check
            // box, a spinner's choice); the line still runs.
            if ((w[0] == "set" || w[0] == "run") && w.Length > 1 && !(w[0] == "run" ? Controls(vm, w[1]) : Controls(vm, w[1], "Text").OfType<EditText>()
                .Concat<View>(Controls(vm, w[1], "Checked").OfType<CheckBox>()).Concat(Controls(vm, w[1], "SelectedItem").OfType<MvxSpinner>())).Any())
                Console.WriteLine($"  (no control binds {w[1]})");
            switch (w[0])
            {
                case "menu":
                    // An item the menu shows: at its current level, else tapped through the parents shown from the top.
                    var id = int.Parse(w[1]);
                    var home = ExampleApp.Home;
                    foreach (var m in MenuPath(home.Items, id) ?? MenuPath(Mvx.Resolve<IMenuService>().ChildMenus(0), id) ?? throw new ArgumentException("No menu " + id))
                        home.DoMenuCommand.Execute(m);
                    break;
                case "set":
                    var (owner, property) = Path(vm, w[1]);
                    var text = w.Length > 2 ? w[2] : null;
                    // A spinner's choice is an item of the part's list of that type, by its caption or its index.
                    var choices = Simple(property.PropertyType) || text == null ? null : Properties(owner)
                        .Where(p => typeof(IEnumerable<>).MakeGenericType(property.PropertyType).IsAssignableFrom(p.PropertyType))
                        .SelectMany(p => ((IEnumerable)p.GetValue(owner)).Cast<object>().ToList()).ToList();
                    property.SetValue(owner, choices == null ? To(property.PropertyType, text) : choices.Select((x, i) => (x, i))
                        .FirstOrDefault(c => c.i.ToString() == text || Properties(c.x).Any(p => p.PropertyType == typeof(string) && (string)p.GetValue(c.x) == text)).x
                        ?? throw new ArgumentException("No " + text + " in " + Value(() => choices, true)));
                    break;
                case "run":
                    var (target, name) = (Path(vm, w[1], false).Owner, w[1].Split('.').Last());
                    var method = Property(target, name, false) == null ? target.GetType().GetMethods().FirstOrDefault(m =>
                        m.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && m.GetParameters().Length == (w.Length > 2 ? 1 : 0)) : null;
                    if (method != null)
                    {
                        // A screen's button that calls the view model's method (AddToList, Validate true).
                        method.Invoke(target, w.Length > 2 ? new[] { To(method.GetParameters()[0].ParameterType, w[2]) } : null);
                        break;
                    }
                    var command = (ICommand)Property(target, name).GetValue(target);
                    var type = command.GetType().IsGenericType ? command.GetType().GetGenericArguments()[0] : typeof(object);
                    object argument = null;
                    if (w.Length > 2)
                        argument = Simple(type) ? To(type, w[2]) : Item(vm, w[2].Split(' ')[0], w[2].Split(' ')[1]);
                    command.Execute(argument);
                    break;
                case "select":
                    // A plain activity's list (the file selector) is tapped on its row; a spinner's choice is picked on it.
                    if (Plain != null)
                        ((ListView)ViewById(Plain, w[1])).PerformItemClick(int.Parse(w[2]));
                    else if (Shown<MvxSpinner>(Value(vm, w[1]), s => s.ItemsSource) is MvxSpinner spinner)
                        spinner.Select(int.Parse(w[2]));
                    else
                        Select(Path(vm, w[1]).Owner, Item(vm, w[1], w[2]));
                    break;
                case "option":
                    var activity = AndroidHost.Current;
                    activity.OnOptionsItemSelected(AndroidHost.MenuOf(activity)?.Items.FirstOrDefault(m => m.Name == w[1]) ?? throw new ArgumentException("No option " + w[1]));
                    break;
                case "click":
                    // A view by its id, else (a button with no id) by the command its Click binds.
                    (Controls(vm, w[1], "Click").FirstOrDefault() ?? ViewById(AndroidHost.Current, w[1])).PerformClick();
                    break;
                case "hold":
                    // A long press on the row, in the list view that shows the screen's list.
                    (ListView(Value(vm, w[1])) ?? throw new ArgumentException("No list view shows " + w[1])).PerformItemLongClick(int.Parse(w[2]));
                    break;
                case "check":
                    // The row's check box, in the list view that shows the screen's list.
                    var row = ListView(Value(vm, w[1]))?.Rows[int.Parse(w[2])]
                        ?? throw new ArgumentException("No list view shows " + w[1]);
                    AndroidHost.Views(row).OfType<CheckBox>().First().PerformClick();
                    break;
                case "scroll":
                    // The list view that shows the screen's list tells its scroll listener that the screenful from that row is shown.
                    var shown = ListView(Value(vm, w[1])) ?? throw new ArgumentException("No list view shows " + w[1]);
                    var (first, total) = (int.Parse(w[2]), shown.ItemsSource.Cast<object>().Count());
                    shown.Scroll(first, Math.Clamp(total - first, 0, AbsListView.VisibleRows), total);
                    break;
                case "wait":
                    // Work the app does after a delay (Backup copies a second after Save) goes on while the user waits.
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(w[1], CultureInfo.InvariantCulture)));
                    break;
                case "back":
                    // Back closes an open dialog, else it is the screen's own back (HomeView's goes up the menu tree, and
                    // out of the app at the top).
                    var dialog = (AndroidHost.Current as FragmentActivity)?.SupportFragmentManager.Fragments.OfType<DialogFragment>().LastOrDefault(f => f.Dialog?.IsShowing == true);
                    if (dialog != null)
                        dialog.Dialog.Cancel();
                    else if (ExampleApp.View != null)
                        ExampleApp.View.OnBackPressed();
                    else
                        ExampleApp.Navigation.Close(vm).Wait();
                    return ExampleApp.Current != null;
                default:
                    Console.WriteLine("? menu <id> | set <property> <value> | run <command> [argument] | select <list> <index> | option <item id> | click <view id | command> | check <list> <index> | hold <list> <index> | scroll <list> <first row> | wait <seconds> | back | quit");
                    break;
            }
            return true;
        }

        /// <summary>A list item picked as a tap would: the list's select command, else a property of its type (a spinner), else its Selected flag.</summary>
        static void Select(object vm, object item)
        {
            var commands = Commands(vm).Select(p => (p.Name, Command: p.GetValue(vm) as ICommand))
                .Where(c => c.Command != null && c.Command.GetType().IsGenericType && c.Command.GetType().GetGenericArguments()[0].IsInstanceOfType(item)).ToList();
            var command = commands.Where(c => c.Name.Contains("Select") || commands.Count == 1).Select(c => c.Command).FirstOrDefault();
            var property = vm.GetType().GetProperties().Where(p => p.CanWrite && p.PropertyType != typeof(object) && p.PropertyType.IsInstanceOfType(item))
                .OrderBy(p => !p.Name.StartsWith("Selected")).FirstOrDefault();
            if (command != null)
                command.Execute(item);
            else if (property != null)
                property.SetValue(vm, item);
            else
                item.GetType().GetProperty("Selected")?.SetValue(item, true);
        }

        static object Item(object vm, string list, string index) => ((IEnumerable)Value(vm, list)).Cast<object>().ElementAt(int.Parse(index));

        static object Value(object vm, string name)
        {
            var (owner, property) = Path(vm, name);
            return property.GetValue(owner);
        }

        /// <summary>The menu items tapped to reach id from the items shown, or null.</summary>
        static List<Menu> MenuPath(IEnumerable<Menu> shown, int id)
            => shown.Select(m => m.Id == id ? new List<Menu> { m } : MenuPath(Mvx.Resolve<IMenuService>().ChildMenus(m.Id), id)?.Prepend(m).ToList())
                .FirstOrDefault(p => p != null);

        /// <summary>The view of that id (a name in the app's Resource.Id) that the activity, or the dialog it shows, shows.</summary>
        static View ViewById(Activity activity, string name)
        {
            var id = Application.Context.Resources.GetIdentifier(name, "id", null);
            return AndroidHost.Views(activity).FirstOrDefault(v => id != 0 && v.Id == id) ?? throw new ArgumentException("No view " + name);
        }

        /// <summary>The views of the current activity and its open dialog whose binding (of that target, if given) reaches the
        /// named property of the screen, or of its part when the name has dots.</summary>
        static IEnumerable<View> Controls(object vm, string name, string target = null)
        {
            var parts = name.Split('.');
            try
            {
                vm = parts.SkipLast(1).Aggregate(vm, (owner, part) => Property(owner, part).GetValue(owner));
            }
            catch (ArgumentException)
            {
                return Enumerable.Empty<View>();
            }
            return AndroidHost.Views(AndroidHost.Current).Where(v => v.Bindings.Any(b => (target == null || b.Target == target)
                && b.Source == vm && vm != null && string.Equals(b.Property, parts.Last(), StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>The current activity when it has no view model (the file selector).</summary>
        static Activity Plain => AndroidHost.Current is IMvxAndroidView ? null : AndroidHost.Current;

        static string IdName(int id) => typeof(TalsaRo.Droid.Resource.Id).GetFields().FirstOrDefault(f => f.GetValue(null) is int i && i == id)?.Name ?? id.ToString();

        /// <summary>A property of the screen, or of an object it holds when the name has dots (PolicyDetailViewModel.PlanNo).</summary>
        static (object Owner, PropertyInfo Property) Path(object vm, string name, bool required = true)
        {
            var parts = name.Split('.');
            foreach (var part in parts.Take(parts.Length - 1))
                vm = Property(vm, part).GetValue(vm);
            return (vm, Property(vm, parts.Last(), required));
        }

        static PropertyInfo Property(object vm, string name, bool required = true)
            => vm?.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
               ?? (required ? throw new ArgumentException("No property " + name) : null);

        static IEnumerable<PropertyInfo> Properties(object o)
            => o.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0);

        static IEnumerable<PropertyInfo> Commands(object vm) => Properties(vm).Where(p => typeof(ICommand).IsAssignableFrom(p.PropertyType));

        static object To(Type type, string text)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (text == null || text == "null")
                return null;
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            if (type == typeof(DateTime))
                return DateTime.ParseExact(text, Constants.DATEFORMAT, CultureInfo.InvariantCulture);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        static bool Simple(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(object);
        }

        static void Print()
        {
            var vm = ExampleApp.Current;
            if (Plain != null)
            {
                Console.WriteLine("== " + Plain.GetType().Name);
                foreach (var list in AndroidHost.Views(Plain).OfType<ListView>().Where(l => l.Adapter is ArrayAdapter<string>))
                    Console.WriteLine($"  {IdName(list.Id)} = {Value(() => ((ArrayAdapter<string>)list.Adapter).Items, true)}");
                return;
            }
            if (vm == null)
                return;
            Console.WriteLine("== " + vm.GetType().Name + (ExampleApp.View != null ? " (" + ExampleApp.View.GetType().Name + ")" : ""));
            if (vm is BaseHomeViewModel home)
                foreach (var m in home.Items)
                    Console.WriteLine($"  {m.Id} {m.Title}");
            foreach (var p in Properties(vm).Where(p => !typeof(ICommand).IsAssignableFrom(p.PropertyType) && p.DeclaringType != typeof(BaseViewModel)
                && !(vm is BaseHomeViewModel && p.Name == "Items")))
                Console.WriteLine($"  {p.Name} = {Value(() => p.GetValue(vm), true)}");
            Console.WriteLine("  commands: " + string.Join(", ", Commands(vm).Select(p => p.Name)));
            if (ExampleApp.View != null && AndroidHost.MenuOf(ExampleApp.View)?.Items.Count > 0)
                Console.WriteLine("  options: " + string.Join(", ", AndroidHost.MenuOf(ExampleApp.View).Items.Select(m => m.Name)));
        }

        /// <summary>The list view of the current screen that shows the list (or its items, where a part makes the list anew), if one does.</summary>
        static MvxListView ListView(object items) => Shown<MvxListView>(items, l => l.ItemsSource);

        /// <summary>The view of that type on the current screen that shows the list (or its items, where a part makes the list anew), if one does.</summary>
        static T Shown<T>(object items, Func<T, IEnumerable> source) where T : View => AndroidHost.Views(AndroidHost.Current).OfType<T>()
            .FirstOrDefault(l => source(l) == items || source(l) != null && items is IEnumerable e && source(l).Cast<object>().SequenceEqual(e.Cast<object>()));

        static string Row(View row) => string.Join(" ", AndroidHost.Views(row).Select(v => v is CheckBox c ? (c.Checked ? "[x]" : "[ ]") : (v as TextView)?.Text)
            .Where(t => !string.IsNullOrEmpty(t)));

        static string Value(Func<object> get, bool list)
        {
            object v;
            try
            {
                v = get();
            }
            catch (Exception ex)
            {
                return "(" + (ex.InnerException ?? ex).Message + ")";
            }
            if (v == null)
                return "null";
            var type = v.GetType();
            if (v is DateTime d)
                return d.ToString(d.TimeOfDay == TimeSpan.Zero ? Constants.DATEFORMAT : Constants.DATEFORMAT + " HH:mm");
            if (Simple(type) || type.GetMethod("ToString", Type.EmptyTypes).DeclaringType != typeof(object))
                return Convert.ToString(v, CultureInfo.InvariantCulture);
            if (v is IEnumerable e)
            {
                var items = e.Cast<object>().ToList();
                // A list that a list view shows prints as its rows do: their texts and check box.
                var rows = ListView(v)?.ItemTemplateId > 0 ? ListView(v).Rows : null;
                return list ? items.Count + " items" + string.Concat(items.Take(5).Select((x, i) => $"\n      [{i}] {(i < rows?.Count ? Row(rows[i]) : Value(() => x, false))}")) : items.Count + " items";
            }
            // A part's first simple properties, its message and its lists (choices, rows, messages).
            var lists = Properties(v).Where(p => p.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(p.PropertyType)).ToList();
            return "{" + string.Join(", ", Properties(v).Where(p => Simple(p.PropertyType)).Take(8).Concat(Properties(v).Where(p => p.Name == "ErrorMessage")).Concat(lists)
                .Distinct().Select(p => p.Name + "=" + Value(() => p.GetValue(v), lists.Contains(p)))) + "}";
        }
    }
}
