/*
 * Code-behind for a XAML content page compiled at build time, adding no logic beyond loading its
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PermissionForBluetooth : ContentPage
    {
        public PermissionForBluetooth()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
