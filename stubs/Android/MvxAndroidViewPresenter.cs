// Stands in for MvvmCross's Android view presenter (MvvmCross.Platforms.Android.Presenters): finds the view of each view
// model the navigation shows among the app's views and starts it on AndroidHost (an activity), or shows it in the
// current activity (a fragment; a dialog fragment as a dialog). A view model with no view is shown without one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using AndroidX.Fragment.App;
using MvvmCross.Host;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android.Presenters
{
    public class MvxAndroidViewPresenter : IMvxViewPresenter
    {
        private readonly List<Type> _views;
        private readonly Dictionary<IMvxViewModel, object> _shown = new Dictionary<IMvxViewModel, object>();

        /// <summary>The views are the activities and fragments with a view model in the given assemblies.</summary>
        public MvxAndroidViewPresenter(params Assembly[] viewAssemblies)
        {
            _views = viewAssemblies.SelectMany(a => a.GetTypes())
                .Where(t => !t.IsAbstract && typeof(IMvxAndroidView).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null).ToList();
            AndroidHost.ActivityFinished += Finished;
        }

        /// <summary>The view declaring the view model's type (its typed ViewModel or generic base's argument), else the one
        /// named after it: &lt;Name&gt;View, &lt;Name&gt;Activity, Fragment&lt;Name&gt;, &lt;Name&gt;Fragment.</summary>
        public Type ViewTypeFor(Type viewModelType)
        {
            var name = viewModelType.Name.EndsWith("ViewModel") ? viewModelType.Name.Substring(0, viewModelType.Name.Length - 9) : viewModelType.Name;
            return _views.FirstOrDefault(t => DeclaredViewModel(t) == viewModelType)
                ?? new[] { name + "View", name + "Activity", "Fragment" + name, name + "Fragment" }
                    .Select(n => _views.FirstOrDefault(t => t.Name == n && DeclaredViewModel(t) == null)).FirstOrDefault(t => t != null);
        }

        private static Type DeclaredViewModel(Type view)
        {
            for (var t = view; t != null; t = t.BaseType)
            {
                var property = t.GetProperty("ViewModel", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null && property.PropertyType != typeof(IMvxViewModel) && typeof(IMvxViewModel).IsAssignableFrom(property.PropertyType))
                    return property.PropertyType;
            }
            return null;
        }

        public void Show(IMvxViewModel viewModel)
        {
            var type = ViewTypeFor(viewModel.GetType());
            if (type == null)
            {
                HostLog.Write("[screen] " + viewModel.GetType().Name + " (no view)");
                return;
            }
            if (typeof(Activity).IsAssignableFrom(type))
            {
                var activity = AndroidHost.Launch(new Intent(Application.Context, type), viewModel);
                lock (_shown)
                    _shown[viewModel] = activity;
                return;
            }
            var fragment = (Fragment)Activator.CreateInstance(type);
            ((IMvxAndroidView)fragment).ViewModel = viewModel;
            lock (_shown)
                _shown[viewModel] = fragment;
            var manager = ((FragmentActivity)AndroidHost.Current).SupportFragmentManager;
            if (fragment is DialogFragment dialog)
                dialog.Show(manager, type.Name);
            else
                manager.BeginTransaction().Add(fragment, type.Name).Commit();
        }

        public void Close(IMvxViewModel viewModel)
        {
            object view;
            lock (_shown)
            {
                if (!_shown.TryGetValue(viewModel, out view))
                    return;
                _shown.Remove(viewModel);
            }
            if (view is Activity activity)
                activity.Finish();
            else if (view is DialogFragment dialog)
                dialog.Dismiss();
            else if (view is Fragment fragment)
                fragment.FragmentManager?.Remove(fragment);
        }

        /// <summary>An activity that finishes itself (back, or its own Finish) closes its view model.</summary>
        private void Finished(Activity activity)
        {
            IMvxViewModel viewModel;
            lock (_shown)
                viewModel = _shown.FirstOrDefault(s => s.Value == activity).Key;
            if (viewModel != null)
                Mvx.IoCProvider.Resolve<IMvxNavigationService>().Close(viewModel);
        }
    }
}
