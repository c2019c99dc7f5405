/*
 * Code-behind of a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmVoiceMessage : ContentPage
    {
        public ConfirmVoiceMessage()
        {
            // Loads the XAML-defined controls into the page.
            InitializeComponent();
        }
    }
}
