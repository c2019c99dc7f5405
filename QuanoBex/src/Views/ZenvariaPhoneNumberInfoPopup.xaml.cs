/*
 * Code-behind for a popup page from Rg.Plugins.Popup; the constructor only loads its compiled XAML
 * layout.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZenvariaPhoneNumberInfoPopup : PopupPage
	{
		public ZenvariaPhoneNumberInfoPopup()
		{
			InitializeComponent();
		}
	}
}
