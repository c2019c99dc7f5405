/*
 * Xamarin.Forms page whose layout comes entirely from its build-time-compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChooseProductFeatures : ContentPage
	{
		public ChooseProductFeatures ()
		{
			// Builds the XAML controls; they stay unset until this call runs.
			InitializeComponent ();
		}
	}
}
