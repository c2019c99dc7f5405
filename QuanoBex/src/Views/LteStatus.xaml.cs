/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LteStatus : ContentPage {
        public LteStatus() {
            // Builds the XAML content; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
