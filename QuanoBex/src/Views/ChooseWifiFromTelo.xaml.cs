/*
 * Xamarin.Forms content page whose layout comes entirely from its XAML, compiled at build time;
 * the code adds no behavior.
 */
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [SuppressMessage("Microsoft.Naming", "CA1716", Justification = "Appropriate for this namespace.")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseWifiFromTelo : ContentPage
    {
        public ChooseWifiFromTelo()
        {
            // Builds the controls declared in the XAML; without this call the page shows nothing.
            InitializeComponent();
        }
    }
}
