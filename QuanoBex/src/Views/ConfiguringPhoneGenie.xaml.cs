/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfiguringPhoneGenie : ContentPage
    {
        public ConfiguringPhoneGenie ()
        {
            // Builds the XAML-declared controls; named elements stay null until this call.
            InitializeComponent ();
        }
    }
}
