// Stand-ins for Acr.UserDialogs, Plugin.Permissions and Xamarin.Essentials' DeviceInfo (plain host parts).
// Alerts and toasts print; Confirm and Prompt take their answer from the host's Answer function
// (the example asks on the console, a test answers in its own call).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Host;
using Plugin.Permissions.Abstractions;

namespace Acr.UserDialogs
{
    public enum InputType
    {
        Default
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        public Action<bool> OnAction { get; set; }
    }

    public class PromptConfig
    {
        public InputType InputType { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }
        public string Text { get; }
    }

    public interface IUserDialogs
    {
        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        IDisposable Confirm(ConfirmConfig config);
        Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null);
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
        Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new HostUserDialogs();
    }

    public class HostUserDialogs : IUserDialogs
    {
        /// <summary>Gives the user's answer to a question (null: cancelled). By default read from the console.</summary>
        public Func<string, string> Answer { get; set; } = question => Console.ReadLine();

        private string Ask(string question)
        {
            HostLog.Write("[ask] " + question);
            return Answer(question);
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            HostLog.Write($"[alert] {title}: {message}");
            return null;
        }

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            Alert(message, title, okText);
            return Task.CompletedTask;
        }

        public IDisposable Confirm(ConfirmConfig config)
        {
            config.OnAction?.Invoke(Confirmed(config));
            return null;
        }

        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null) => Task.FromResult(Confirmed(config));

        private bool Confirmed(ConfirmConfig config)
        {
            var answer = Ask($"{config.Title}: {config.Message} [{config.OkText}/{config.CancelText}]");
            return answer != null && (answer.Trim().Equals(config.OkText, StringComparison.OrdinalIgnoreCase)
                || new[] { "y", "yes", "ok" }.Contains(answer.Trim().ToLowerInvariant()));
        }

        public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
        {
            HostLog.Write("[toast] " + title);
            return null;
        }

        public Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
        {
            var answer = Ask($"{config.Title}: {config.Message}");
            return Task.FromResult(new PromptResult(answer != null, answer));
        }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Phone,
        Storage
    }

    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    /// <summary>The host grants every permission asked for.</summary>
    public class CrossPermissions : IPermissions
    {
        public static IPermissions Current { get; } = new CrossPermissions();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(PermissionStatus.Granted);

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
            => Task.FromResult(permissions.ToDictionary(p => p, p => PermissionStatus.Granted));
    }
}

namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        /// <summary>The device's OS version (an Android 10 device unless the host says otherwise).</summary>
        public static Version Version { get; set; } = new Version(10, 0);
    }
}
