/*
 * A Xamarin.Forms page whose content is built from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreditCardInfo : ContentPage
	{
		public CreditCardInfo ()
		{
			InitializeComponent ();
		}
	}
}
