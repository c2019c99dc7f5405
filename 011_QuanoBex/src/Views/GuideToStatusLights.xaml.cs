using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GuideToStatusLights : ContentPage
    {
        public GuideToStatusLights()
        {
            // InitializeComponent must run first; it builds the XAML-declared controls.
            InitializeComponent();
        }
    }
}
