/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateZenvariaAccountStep2 : ContentPage
    {
        /// <summary>
        /// InitializeComponent builds the page's XAML-declared content; without it the page stays
        /// empty.
        /// </summary>
        public CreateZenvariaAccountStep2 ()
            => InitializeComponent ();
    }
}
