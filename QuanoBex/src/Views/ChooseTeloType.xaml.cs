/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseTeloType : ContentPage {
        public ChooseTeloType() {
            // Builds the page's controls from its XAML before any named element is used.
            InitializeComponent();
        }
    }
}
