/*
 * Xamarin.Forms page whose layout comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class ConnectToTeloWired : ContentPage {

		public ConnectToTeloWired () {
			// Builds the XAML-declared controls; must run before any are used.
			InitializeComponent ();
		}
	}
}
