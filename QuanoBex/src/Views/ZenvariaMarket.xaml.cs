/*
 * Code-behind for a Xamarin.Forms page whose compiled XAML layout loads on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZenvariaMarket : ContentPage
	{
		public ZenvariaMarket()
		{
			InitializeComponent();
		}
	}
}
