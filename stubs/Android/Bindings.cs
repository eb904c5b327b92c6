// Stands in for MvvmCross binding: MvvmCross.Binding.BindingContext (binding contexts, CreateBindingSet/Bind/For/To/Apply,
// CreateBinding) and MvvmCross.Platforms.Android.Binding.BindingContext (BindingInflate). Fluent bindings work one way:
// the target property takes the source property's value now and whenever the data context raises PropertyChanged.
// Bindings written in layout files are not read.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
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
    }

    internal class MvxBinding
    {
        private readonly object _target;
        private readonly string _targetProperty;
        private readonly string[] _sourcePath;
        private object _dataContext;

        public MvxBinding(object target, string targetProperty, string[] sourcePath)
        {
            _target = target;
            _targetProperty = targetProperty;
            _sourcePath = sourcePath;
        }

        public void Attach(object dataContext)
        {
            if (_dataContext is INotifyPropertyChanged old)
                old.PropertyChanged -= Changed;
            _dataContext = dataContext;
            if (_dataContext is INotifyPropertyChanged source)
                source.PropertyChanged += Changed;
            Update();
        }

        private void Changed(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == _sourcePath[0])
                Update();
        }

        private void Update()
        {
            var value = _dataContext;
            foreach (var name in _sourcePath)
            {
                if (value == null)
                    return;
                value = value.GetType().GetProperty(name).GetValue(value);
            }
            _target.GetType().GetProperty(_targetProperty).SetValue(_target, value);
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
        /// <summary>The layout's root view (see LayoutInflater.Inflate), made for the owner's context.</summary>
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup, bool attachToRoot)
            => new LayoutInflater(owner as Context ?? (owner as AndroidX.Fragment.App.Fragment)?.Activity ?? global::Android.App.Application.Context)
                .Inflate(resourceId, viewGroup, attachToRoot);

        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup)
            => BindingInflate(owner, resourceId, viewGroup, viewGroup != null);
    }
}
