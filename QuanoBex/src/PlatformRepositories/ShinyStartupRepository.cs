/*
 * Shiny startup whose services go into the shared Prism DryIoc container, enabling the Bluetooth
 * LE client.
 */
using DryIoc;
using Shiny;
using Shiny.BluetoothLE;
using Shiny.Prism;
using Microsoft.Extensions.DependencyInjection;
using Prism.DryIoc;

namespace QuanoBex.PlatformRepositories
{
    public class ShinyStartupRepository : PrismStartup
    {
        public ShinyStartupRepository() : base(PrismContainerExtension.Current)
        {
        }

        protected override void ConfigureServices(IServiceCollection services, IPlatform platform)
        {
            // The cast gives null a type, so the call binds to the BleConfiguration parameter.
            services.UseBleClient((BleConfiguration)null);
        }

    }
}
