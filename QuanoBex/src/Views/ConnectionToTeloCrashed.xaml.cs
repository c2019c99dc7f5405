/*
 * Code-behind for a view whose XAML is compiled at build time.
 */
using QuanoBex.Views;

using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectionToTeloCrashed
    {
        public ConnectionToTeloCrashed()
        {
            // Builds the XAML-declared elements; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
