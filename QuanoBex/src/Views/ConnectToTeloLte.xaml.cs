/*
 * Backs a Xamarin.Forms page whose layout comes entirely from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectToTeloLte : ContentPage
    {
        public ConnectToTeloLte()
        {
            // Builds the controls declared in XAML; any named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
