/*
 * Code-behind for a XAML-compiled page that adds no logic beyond loading its markup.
 */
using System.CodeDom.Compiler;
using Prism.Navigation;
using Zenvaria.Interfaces;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenieQrCodeNotWorking : ContentPage
    {
        public GenieQrCodeNotWorking()
        {
            // Without this call the page's XAML-declared controls are never created.
            InitializeComponent();
        }
    }
}
