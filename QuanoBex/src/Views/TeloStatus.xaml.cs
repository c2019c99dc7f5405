/*
 * Code-behind for a Xamarin.Forms page whose content comes entirely from its compiled XAML.
 */
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TeloStatus : ContentPage
	{
		public TeloStatus()
		{
			// Builds the page's controls from the compiled XAML; they exist only after this call.
			InitializeComponent();
		}
	}
}
