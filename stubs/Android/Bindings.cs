// Stands in for MvvmCross binding: MvvmCross.Binding.BindingContext (binding contexts, CreateBindingSet/Bind/For/To/Apply,
// CreateBinding) and MvvmCross.Platforms.Android.Binding.BindingContext (BindingInflate). A binding sets the target's
// property from the source path now and whenever it changes; a layout's MvxBind ("Target Source; ...") binds its views when
// BindingInflate (or an Mvx activity's SetContentView) inflates it. Only a check box's Checked, a spinner's SelectedItem and
// an edit text's Text write back to the source.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Android.Content;
using Android.Views;
using MvvmCross.Binding.BindingContext;

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext
    {
        object DataContext { get; set; }
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    public class MvxBindingContext : IMvxBindingContext
    {
        private readonly List<MvxBinding> _bindings = new List<MvxBinding>();
        private object _dataContext;

        public object DataContext
        {
            get => _dataContext;
            set
            {
                _dataContext = value;
                _bindings.ForEach(b => b.Attach(value));
            }
        }

        internal void Add(MvxBinding binding)
        {
            _bindings.Add(binding);
            binding.Attach(_dataContext);
        }

        /// <summary>Binds the view as its layout's MvxBind says: "Target Source.Path; ...".</summary>
        internal void Bind(View view, string mvxBind)
        {
            foreach (var words in (mvxBind ?? "").Split(';').Select(b => b.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(w => w.Length == 2))
                Add(new MvxBinding(view, words[0], words[1].Split('.')));
        }
    }

    /// <summary>The target's property takes the value at the source path of the data context, now and whenever an object
    /// on the path raises PropertyChanged (text shows it as a string). A view that reports its value changed by the user
    /// (a check box ticked, a spinner's choice picked, text typed) writes it back. Click runs the source's command. A name that the target or the source lacks, or
    /// a source that throws, leaves the binding idle, as MvvmCross does.</summary>
    internal class MvxBinding
    {
        private readonly object _target;
        private readonly string _targetProperty;
        private readonly string[] _sourcePath;
        private readonly List<INotifyPropertyChanged> _watched = new List<INotifyPropertyChanged>();
        private object _dataContext, _sourceOwner, _value;
        private PropertyInfo _sourceProperty;
        private bool _updating;

        public MvxBinding(object target, string targetProperty, string[] sourcePath)
        {
            _target = target;
            _targetProperty = targetProperty;
            _sourcePath = sourcePath;
            if (target is View view)
            {
                view.BindingList.Add(this);
                if (targetProperty == "Click")
                    view.Click += (s, e) =>
                    {
                        if (_value is ICommand command && command.CanExecute(null))
                            command.Execute(null);
                    };
                view.ValueChanged += WriteBack;
            }
        }

        internal (string Target, object Source, string Property) Bound => (_targetProperty, _sourceOwner, _sourceProperty?.Name);

        public void Attach(object dataContext)
        {
            _dataContext = dataContext;
            Update();
        }

        private void Changed(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || _sourcePath.Contains(e.PropertyName))
                Update();
        }

        private void Update()
        {
            lock (_watched)
            {
                _watched.ForEach(w => w.PropertyChanged -= Changed);
                _watched.Clear();
                object value = _dataContext, owner = null;
                PropertyInfo property = null;
                foreach (var name in _sourcePath)
                {
                    if (value is INotifyPropertyChanged source)
                    {
                        source.PropertyChanged += Changed;
                        _watched.Add(source);
                    }
                    owner = value;
                    property = value?.GetType().GetProperty(name);
                    if (property == null)
                        return;
                    try
                    {
                        value = property.GetValue(owner);
                    }
                    catch (TargetInvocationException)
                    {
                        return;
                    }
                }
                (_sourceOwner, _sourceProperty, _value) = (owner, property, value);
            }
            var target = _target.GetType().GetProperty(_targetProperty);
            if (target == null || !target.CanWrite)
                return;
            _updating = true;
            try
            {
                target.SetValue(_target, target.PropertyType == typeof(string) && !(_value is string) ? Convert.ToString(_value, CultureInfo.CurrentCulture) : _value);
            }
            finally
            {
                _updating = false;
            }
        }

        private void WriteBack(string property)
        {
            if (property == _targetProperty && !_updating && _sourceProperty?.CanWrite == true)
                _sourceProperty.SetValue(_sourceOwner, _target.GetType().GetProperty(property).GetValue(_target));
        }

        /// <summary>The member names of x => x.A.B: ["A", "B"].</summary>
        internal static string[] Path(LambdaExpression expression)
        {
            var names = new List<string>();
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            for (var member = body as MemberExpression; member != null; member = member.Expression as MemberExpression)
                names.Insert(0, member.Member.Name);
            return names.ToArray();
        }
    }

    public abstract class MvxBaseFluentBindingDescription
    {
        private readonly IMvxBindingContextOwner _owner;
        private readonly object _target;
        internal string TargetProperty;
        internal string[] SourcePath;

        internal MvxBaseFluentBindingDescription(IMvxBindingContextOwner owner, object target)
        {
            _owner = owner;
            _target = target;
        }

        public void Apply()
            => ((MvxBindingContext)(_owner.BindingContext ?? (_owner.BindingContext = new MvxBindingContext()))).Add(new MvxBinding(_target, TargetProperty, SourcePath));
    }

    public class MvxFluentBindingDescription<TTarget, TSource> : MvxBaseFluentBindingDescription where TTarget : class
    {
        internal MvxFluentBindingDescription(IMvxBindingContextOwner owner, TTarget target) : base(owner, target)
        {
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetPropertyPath)
        {
            TargetProperty = MvxBinding.Path(targetPropertyPath).Last();
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourcePropertyPath)
        {
            SourcePath = MvxBinding.Path(sourcePropertyPath);
            return this;
        }
    }

    public class MvxFluentBindingDescription<TTarget> : MvxBaseFluentBindingDescription where TTarget : class
    {
        internal MvxFluentBindingDescription(IMvxBindingContextOwner owner, TTarget target) : base(owner, target)
        {
        }

        public MvxFluentBindingDescription<TTarget> For(string targetPropertyName)
        {
            TargetProperty = targetPropertyName;
            return this;
        }

        public MvxFluentBindingDescription<TTarget> For(Expression<Func<TTarget, object>> targetPropertyPath) => For(MvxBinding.Path(targetPropertyPath).Last());

        public MvxFluentBindingDescription<TTarget> To<TSource>(Expression<Func<TSource, object>> sourcePropertyPath)
        {
            SourcePath = MvxBinding.Path(sourcePropertyPath);
            return this;
        }

        public MvxFluentBindingDescription<TTarget> OneWay() => this;
    }

    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource> where TOwningTarget : class, IMvxBindingContextOwner
    {
        private readonly TOwningTarget _owner;
        private readonly List<MvxBaseFluentBindingDescription> _descriptions = new List<MvxBaseFluentBindingDescription>();

        internal MvxFluentBindingDescriptionSet(TOwningTarget owner) => _owner = owner;

        public MvxFluentBindingDescription<TTarget, TSource> Bind<TTarget>(TTarget target) where TTarget : class
        {
            var description = new MvxFluentBindingDescription<TTarget, TSource>(_owner, target);
            _descriptions.Add(description);
            return description;
        }

        public void Apply() => _descriptions.ForEach(d => d.Apply());
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>(this TTarget self)
            where TTarget : class, IMvxBindingContextOwner => new MvxFluentBindingDescriptionSet<TTarget, TSource>(self);

        public static MvxFluentBindingDescription<TTarget> CreateBinding<TTarget>(this TTarget self)
            where TTarget : class, IMvxBindingContextOwner => new MvxFluentBindingDescription<TTarget>(self, self);

        public static MvxFluentBindingDescription<TTarget> CreateBinding<TTarget>(this IMvxBindingContextOwner self, TTarget target)
            where TTarget : class => new MvxFluentBindingDescription<TTarget>(self, target);
    }
}

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    public static class MvxBindingContextOwnerExtensions
    {
        /// <summary>The layout's views (see LayoutInflater.Inflate), made for the owner's context and bound to its binding context.</summary>
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup, bool attachToRoot)
            => new LayoutInflater(owner as Context ?? (owner as AndroidX.Fragment.App.Fragment)?.Activity ?? global::Android.App.Application.Context)
                .Inflate(resourceId, viewGroup, attachToRoot, (MvxBindingContext)(owner.BindingContext ?? (owner.BindingContext = new MvxBindingContext())));

        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup)
            => BindingInflate(owner, resourceId, viewGroup, viewGroup != null);
    }
}
