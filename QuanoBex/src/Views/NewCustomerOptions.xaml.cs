/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class NewCustomerOptions : ContentPage
	{
		public NewCustomerOptions ()
		{
			// Builds the XAML-declared controls, which stay unset before this call.
			InitializeComponent ();
		}
	}
}
