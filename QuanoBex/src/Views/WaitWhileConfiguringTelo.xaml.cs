using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
	/// <summary>
	/// The purpose of this page is to let the user know that Telo
	/// is currently being configured, has a message for the user to
	/// wait while the process is on-going.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WaitWhileConfiguringTelo : ContentPage
	{
		/// <summary>
		/// Prism's ViewModelLocator attaches the view model that supplies Description and
		/// GoToDashboardCommand.
		/// </summary>
		public WaitWhileConfiguringTelo()
		{
			InitializeComponent();
		}
	}
}
