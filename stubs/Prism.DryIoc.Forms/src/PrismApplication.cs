// Stand-in for Prism.DryIoc.Forms (not served): PrismApplication and the one shared container, handing on to Unity.
using System;
using Prism.AppModel;
using Prism.Common;
using Prism.Events;
using Prism.Ioc;
using Prism.Navigation;
using Prism.Services;
using Unity;
using Xamarin.Forms;

namespace Prism.DryIoc
{
    /// <summary>The container of the process, shared by Prism and Shiny's startup.</summary>
    public class PrismContainerExtension : IContainerExtension
    {
        static PrismContainerExtension _current;

        public static PrismContainerExtension Current => _current ?? (_current = new PrismContainerExtension());

        readonly IUnityContainer _container = new UnityContainer();

        public IContainerRegistry Register(Type from, Type to)
        {
            _container.RegisterType(from, to);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            _container.RegisterSingleton(from, to);
            return this;
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            _container.RegisterInstance(type, instance);
            return this;
        }

        public object Resolve(Type type) => _container.Resolve(type);
    }

    public abstract class PrismApplication : Application
    {
        /// <summary>Builds the container, registers Prism's services, the initializer's and the app's types, then runs OnInitialized.</summary>
        protected PrismApplication(IPlatformInitializer initializer = null)
        {
            var container = CreateContainerExtension();
            ContainerLocator.Current = container;
            Container = container;
            container.RegisterInstance(typeof(IContainerExtension), container);
            container.RegisterInstance(typeof(IContainerProvider), container);
            container.RegisterSingleton(typeof(IEventAggregator), typeof(EventAggregator));
            container.Register(typeof(INavigationService), typeof(PageNavigationService));
            container.Register(typeof(IPageDialogService), typeof(PageDialogService));
            container.Register(typeof(IDeviceService), typeof(DeviceService));
            initializer?.RegisterTypes(container);
            RegisterTypes(container);
            NavigationService = Container.Resolve<INavigationService>();
            OnInitialized();
        }

        public IContainerProvider Container { get; }

        /// <summary>Navigates from the application: used for the first page.</summary>
        protected INavigationService NavigationService { get; }

        protected virtual IContainerExtension CreateContainerExtension() => PrismContainerExtension.Current;

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();

        protected override void OnSleep()
            => PageUtilities.InvokeViewAndViewModelAction<IApplicationLifecycleAware>(PageUtilities.GetCurrentPage(), x => x.OnSleep());

        protected override void OnResume()
            => PageUtilities.InvokeViewAndViewModelAction<IApplicationLifecycleAware>(PageUtilities.GetCurrentPage(), x => x.OnResume());
    }
}

namespace DryIoc
{
    // The app imports this namespace only; every container call goes through Prism.Ioc.
    static class Namespace
    {
    }
}
