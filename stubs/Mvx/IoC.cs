// Stand-in for MvvmCross's IoC container (Mvx, IMvxIoCProvider): a small working container.
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        public static IMvxIoCProvider IoCProvider => MvxIoCProvider.Instance;

        public static T Resolve<T>() where T : class => IoCProvider.Resolve<T>();
    }
}

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        bool CanResolve<T>() where T : class;
        bool CanResolve(Type type);
        void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class;
        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        void RegisterType<TInterface, TType>() where TInterface : class where TType : class, TInterface;
        void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class;
        void RegisterType(Type interfaceType, Type type);
        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);
    }

    public class MvxIoCProvider : IMvxIoCProvider
    {
        public static IMvxIoCProvider Instance { get; private set; } = new MvxIoCProvider();

        public static IMvxIoCProvider Initialize() => Instance = new MvxIoCProvider();

        private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            Func<object> resolver;
            lock (_resolvers)
                _resolvers.TryGetValue(type, out resolver);
            if (resolver != null)
                return resolver();
            if (type.IsInterface || type.IsAbstract)
                throw new InvalidOperationException("Nothing is registered for " + type);
            return IoCConstruct(type);
        }

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public bool CanResolve(Type type)
        {
            lock (_resolvers)
                return _resolvers.ContainsKey(type);
        }

        private void Set(Type type, Func<object> resolver)
        {
            lock (_resolvers)
                _resolvers[type] = resolver;
        }

        public void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class => Set(typeof(TInterface), () => instance);

        public void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            var lazy = new Lazy<TInterface>(constructor);
            Set(typeof(TInterface), () => lazy.Value);
        }

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => RegisterSingleton<TInterface>(() => IoCConstruct<TType>());

        public void RegisterType<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => RegisterType(typeof(TInterface), typeof(TType));

        public void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class => Set(typeof(TInterface), constructor);

        public void RegisterType(Type interfaceType, Type type)
            => Set(interfaceType, () => IoCConstruct(type));

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        public object IoCConstruct(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
                ?? throw new InvalidOperationException("No public constructor on " + type);
            var args = constructor.GetParameters()
                .Select(p => p.HasDefaultValue && !CanResolve(p.ParameterType) ? p.DefaultValue : Resolve(p.ParameterType)).ToArray();
            return constructor.Invoke(args);
        }
    }
}
