/*
 * Xamarin.Forms page code-behind whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LteHistoricalData : ContentPage
    {
        public LteHistoricalData()
        {
            // Builds the controls declared in the XAML before the page is used.
            InitializeComponent();
        }
    }
}
