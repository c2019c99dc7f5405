/*
 * Code-behind for a XAML view whose markup is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ServiceAddress
	{
		public ServiceAddress()
		{
			// Builds the markup's controls; they are unset before this call.
			InitializeComponent();
		}
	}
}
