/*
 * Code-behind for a content page whose XAML is compiled at build time and loaded by its
 * constructor.
 */
using QuanoBex.Controls;
using QuanoBex.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Dashboard : ContentPage
    {
        public Dashboard()
        {
            // Builds the page's controls from its XAML; named elements stay null until this call
            // returns.
            InitializeComponent();
        }
    }
}
