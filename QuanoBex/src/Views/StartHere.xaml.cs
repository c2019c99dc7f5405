/*
 * Code-behind for a page whose layout is built from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StartHere : ContentPage
    {
        public StartHere()
        {
            // Creates the XAML-declared controls; named elements are null before this call.
            InitializeComponent();
        }
    }
}
