/*
 * Converts a message type name from a binding into a command; executing the command resolves the
 * messenger, builds a message of that type and publishes it.
 */
using System;
using System.Globalization;
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Converters;
using MvvmCross.Plugin.Messenger;

namespace TalsaRo.Core.Converter
{
    public class CommandToMessageValueConverter : MvxValueConverter<String, ICommand>
    {
        protected override ICommand Convert(String typeName, Type targetType, Object parameter, CultureInfo culture)
        {
            return new MvxCommand(() =>
            {
                var messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
                // Passes this converter as sender and the binding parameter as the second
                // argument, so the named message type needs a matching two-argument constructor.
                var message = (MvxMessage) Activator.CreateInstance(Type.GetType(typeName), this, parameter);
                messenger.Publish(message);
            });
        }
    }
}
