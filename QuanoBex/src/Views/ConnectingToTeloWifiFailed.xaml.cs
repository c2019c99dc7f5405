/*
 * Code-behind for a content page whose markup is compiled ahead of time; it adds no logic of its
 * own.
 */
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectingToTeloWifiFailed : ContentPage
    {
        public ConnectingToTeloWifiFailed()
        {
            // Builds the page's controls from the XAML markup; without this call the page would
            // show nothing.
            InitializeComponent();
        }
    }
}
