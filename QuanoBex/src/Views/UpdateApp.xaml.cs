/*
 * Code-behind for a XAML view whose markup is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateApp
    {
        public UpdateApp() {
            // Builds the XAML-defined content; named elements are null before this call.
            InitializeComponent();
        }
    }
}
