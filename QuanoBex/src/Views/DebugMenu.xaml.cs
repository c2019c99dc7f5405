/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time and loaded in its
 * constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DebugMenu : ContentPage
    {
        public DebugMenu()
        {
            InitializeComponent();
        }
    }
}
