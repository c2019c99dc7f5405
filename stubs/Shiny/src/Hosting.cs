// Stand-in for Shiny's hosting, Shiny.Prism and the BLE client registration (not served): runs a startup's services into Prism's container.
using Microsoft.Extensions.DependencyInjection;
using Shiny.BluetoothLE;

namespace Shiny
{
    /// <summary>The platform the startup runs on; nothing here reads it.</summary>
    public interface IPlatform
    {
    }

    public interface IShinyStartup
    {
        void ConfigureServices(IServiceCollection services, IPlatform platform);
    }

    public static class ShinyHost
    {
        /// <summary>Called by the app's Application class before its container is used.</summary>
        public static void Init(IShinyStartup startup, IPlatform platform = null)
            => startup.ConfigureServices(new ServiceCollection(), platform);
    }

    public class BleConfiguration
    {
    }

    public static class BleServiceCollectionExtensions
    {
        /// <summary>Registers the phone's BLE manager: here the host's simulated one.</summary>
        public static void UseBleClient(this IServiceCollection services, BleConfiguration config = null)
            => services.AddSingleton<IBleManager>(SimulatedBle.Manager);
    }
}

namespace Shiny.Prism
{
    using global::Prism.Ioc;

    /// <summary>Shiny's services land in the app's own container: singletons stay singletons.</summary>
    public abstract class PrismStartup : IShinyStartup
    {
        readonly IContainerRegistry _container;

        protected PrismStartup(IContainerRegistry container) => _container = container;

        protected abstract void ConfigureServices(IServiceCollection services, IPlatform platform);

        void IShinyStartup.ConfigureServices(IServiceCollection services, IPlatform platform)
        {
            ConfigureServices(services, platform);
            foreach (var service in services)
            {
                if (service.ImplementationInstance != null)
                    _container.RegisterInstance(service.ServiceType, service.ImplementationInstance);
                else if (service.Lifetime == ServiceLifetime.Singleton)
                    _container.RegisterSingleton(service.ServiceType, service.ImplementationType);
                else
                    _container.Register(service.ServiceType, service.ImplementationType);
            }
        }
    }
}
