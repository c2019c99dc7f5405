/*
 * Code-behind for a Xamarin.Forms page whose layout comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateZenvariaAccount : ContentPage
    {
        public CreateZenvariaAccount()
        {
            // Builds the XAML-declared content; without it the page stays empty.
            InitializeComponent();
        }
    }
}
