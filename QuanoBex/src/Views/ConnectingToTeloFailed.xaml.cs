/*
 * Xamarin.Forms page whose XAML is compiled at build time, with no logic beyond loading it.
 */
using QuanoBex.Controls;
using QuanoBex.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectingToTeloFailed : ContentPage
    {
        public ConnectingToTeloFailed()
        {
            // Named XAML elements stay null until this call creates them.
            InitializeComponent();
        }
    }
}
