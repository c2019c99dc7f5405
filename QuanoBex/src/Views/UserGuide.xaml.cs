/*
 * Code-behind for a Xamarin.Forms page whose constructor only loads the layout compiled from its
 * XAML.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserGuide : ContentPage
    {
        public UserGuide()
        {
            InitializeComponent();
        }
    }
}
