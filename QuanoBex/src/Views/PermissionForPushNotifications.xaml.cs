/*
 * Xamarin.Forms page whose content comes entirely from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PermissionForPushNotifications : ContentPage
    {
	    public PermissionForPushNotifications ()
		{
			// Builds the controls defined in the XAML.
			InitializeComponent();
		}
	}
}
