/*
 * Code-behind for a XAML-defined Xamarin.Forms view whose constructor only loads its markup.
 */
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseZenvariaPhoneNumberList
    {
        public ChooseZenvariaPhoneNumberList()
        {
            // Creates the elements declared in the XAML markup.
            InitializeComponent();
        }
    }
}
