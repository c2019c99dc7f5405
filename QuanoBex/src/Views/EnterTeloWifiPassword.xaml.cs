using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnterTeloWifiPassword : Xamarin.Forms.ContentPage
    {
		/// <summary>
		/// No BindingContext here; Prism autowires the view model from the XAML.
		/// </summary>
		public EnterTeloWifiPassword()
		{
			InitializeComponent();
		}
	}
}
