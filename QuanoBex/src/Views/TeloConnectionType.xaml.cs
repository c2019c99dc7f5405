/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeloConnectionType : ContentPage
    {
        public TeloConnectionType()
        {
            // Builds the XAML controls, so it must run before any are used.
            InitializeComponent();
        }
    }
}
