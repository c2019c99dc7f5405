/*
 * Xamarin.Forms page whose XAML layout is compiled at build time; the code-behind only loads that
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Zenvaria.ViewModels.ViewModels;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfiguringTelo : ContentPage
    {
        public ConfiguringTelo()
        {
            // Builds the controls declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
