/*
 * Code-behind for a view whose XAML is compiled at build time and loaded in its constructor.
 */
namespace QuanoBex.Views
{
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QrCodeNotWorking
    {
        public QrCodeNotWorking()
        {
            InitializeComponent();
        }
    }
}
