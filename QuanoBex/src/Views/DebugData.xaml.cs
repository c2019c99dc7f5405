/*
 * Xamarin.Forms page whose layout is defined in XAML and compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DebugData : ContentPage
    {
        public DebugData()
        {
            // Builds the XAML-defined content, so named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
