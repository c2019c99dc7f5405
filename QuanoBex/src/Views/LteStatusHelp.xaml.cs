/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class LteStatusHelp : ContentPage
	{
		public LteStatusHelp ()
		{
			// Builds the XAML-declared elements; named controls stay null until this runs.
			InitializeComponent ();
		}
	}
}
