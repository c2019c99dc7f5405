using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class GuideToStatusLights : ContentPage
    {
        /// <summary>
        /// Only builds the layout; Prism autowires the view model from the XAML.
        /// </summary>
        public GuideToStatusLights()
        {
            InitializeComponent();
        }



        /// <summary>
        /// Empty: this page reads no navigation parameters.
        /// </summary>
        public void OnNavigatedFrom(NavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(NavigationParameters parameters)
        {
        }
    }
}
