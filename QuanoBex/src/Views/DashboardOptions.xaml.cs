/*
 * Backs a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DashboardOptions : ContentPage
	{
		public DashboardOptions()
		{
			// Builds the controls declared in this page's XAML.
			InitializeComponent();
		}
	}
}
