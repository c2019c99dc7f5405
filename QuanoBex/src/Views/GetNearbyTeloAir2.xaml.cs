/*
 * Xamarin.Forms page code-behind whose constructor only loads its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GetNearbyTeloAir2 : ContentPage
	{
		public GetNearbyTeloAir2()
		{
			InitializeComponent ();
		}


	}
}
