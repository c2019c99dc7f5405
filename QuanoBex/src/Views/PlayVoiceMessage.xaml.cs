/*
 * Code-behind for a Xamarin.Forms page laid out in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PlayVoiceMessage : ContentPage
	{
		public PlayVoiceMessage()
		{
			InitializeComponent();
		}
	}
}
