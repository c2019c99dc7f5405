/*
 * Code-behind for a XAML page that builds its compiled layout when constructed; its two Prism
 * navigation handlers accept parameters but ignore them.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuideToStatusLights : ContentPage
    {
        public GuideToStatusLights()
        {
            // Builds the elements declared in the page's XAML; code that uses them must run after
            // this call.
            InitializeComponent();
        }

        public void OnNavigatedFrom(NavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(NavigationParameters parameters)
        {
        }
    }
}
