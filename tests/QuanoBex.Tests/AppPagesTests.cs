using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Xamarin.Forms;
using Xunit;
using Zenvaria.DataStructures.Models.BLE;
using Zenvaria.Interfaces.BleServices;

namespace QuanoBex.Tests
{
    [Collection("AndroidHostBridge")]
    public class AppPagesTests
    {
        [Fact]
        public void EveryRegisteredPageIsCreatedWithItsViewModel()
        {
            using var session = HostTest.Start();
            var registered = (Dictionary<string, Type>)typeof(PageNavigationService).GetField("Pages", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            var views = typeof(QuanoBex.App).Assembly.GetTypes().Where(t => typeof(Page).IsAssignableFrom(t) && t.Namespace == "QuanoBex.Views").ToList();
            var viewModels = typeof(Zenvaria.ViewModels.ViewModels.LoginViewModel).Assembly.GetTypes().ToDictionary(t => t.FullName);

            Assert.Empty(views.Where(v => !registered.TryGetValue(v.Name, out var t) || t != v).Select(v => v.Name));
            // EnterTeloWifiPassword is shown only once a network has been chosen.
            ContainerLocator.Current.Resolve<IZenvariaBleConfigService>().SelectedTeloWifiConnection = new AvailableWifiConnection { Ssid = "Home" };
            var failed = new List<string>();
            AndroidHostBridge.MainThread.Post(() =>
            {
                foreach (var view in views)
                {
                    try
                    {
                        var page = (Page)ContainerLocator.Current.Resolve(view);
                        ViewModelLocator.SetAutowireViewModel(page, true);
                        if (viewModels.TryGetValue($"Zenvaria.ViewModels.ViewModels.{view.Name}ViewModel", out var viewModel) && page.BindingContext?.GetType() != viewModel)
                            failed.Add(view.Name + ": no " + viewModel.Name);
                    }
                    catch (Exception e)
                    {
                        failed.Add(view.Name + ": " + e.GetBaseException().Message);
                    }
                }
            });
            AndroidHostBridge.MainThread.RunPending();
            Assert.True(failed.Count == 0, string.Join("\n", failed));
        }
    }
}
