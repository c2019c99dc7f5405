// Stand-in for Prism's container abstractions (Prism.Ioc, not served); the container behind them is in Prism.DryIoc.Forms.
using System;
using Prism.Mvvm;
using Prism.Navigation;

namespace Prism
{
    using Prism.Ioc;

    /// <summary>Registers the platform's own types before the app's RegisterTypes.</summary>
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }
}

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        /// <summary>Transient: every resolve builds a new instance.</summary>
        IContainerRegistry Register(Type from, Type to);
        /// <summary>One shared instance, built on the first resolve.</summary>
        IContainerRegistry RegisterSingleton(Type from, Type to);
        IContainerRegistry RegisterInstance(Type type, object instance);
    }

    public interface IContainerProvider
    {
        /// <summary>Builds the type, injecting its constructor's parameters from the container.</summary>
        object Resolve(Type type);
    }

    public interface IContainerExtension : IContainerRegistry, IContainerProvider
    {
    }

    /// <summary>The container of the running application, used by ViewModelLocator and navigation.</summary>
    public static class ContainerLocator
    {
        public static IContainerExtension Current { get; set; }
    }

    public static class ContainerExtensions
    {
        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
            => registry.Register(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
            => registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry RegisterInstance<TInterface>(this IContainerRegistry registry, TInterface instance)
            => registry.RegisterInstance(typeof(TInterface), instance);

        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));

        /// <summary>The page is navigable under name (default: its type name); its binding context is a TViewModel from the container.</summary>
        public static IContainerRegistry RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null)
        {
            ViewModelLocator.Register(typeof(TView), typeof(TViewModel));
            return registry.RegisterForNavigation<TView>(name);
        }

        public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null)
        {
            PageNavigationService.Pages[name ?? typeof(TView).Name] = typeof(TView);
            return registry;
        }
    }
}
