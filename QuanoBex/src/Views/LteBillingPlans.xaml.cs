/*
 * A Xamarin.Forms page with no logic of its own; its constructor builds the layout compiled from
 * its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LteBillingPlans : ContentPage
    {
        public LteBillingPlans()
        {
            InitializeComponent();
        }
    }
}
