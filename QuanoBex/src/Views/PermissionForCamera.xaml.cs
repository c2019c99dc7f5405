/*
 * Code-behind page that only loads its compiled XAML layout, adding no logic of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PermissionForCamera : ContentPage
    {

        public PermissionForCamera()
        {
            // Builds the controls declared in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
