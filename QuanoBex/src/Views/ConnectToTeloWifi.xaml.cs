/*
 * Code-behind for a XAML view whose constructor only loads its build-time-compiled markup.
 */
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectToTeloWifi
    {
        public ConnectToTeloWifi()
        {
            // Must run before any element named in the XAML is used.
            InitializeComponent();
        }
    }
}
