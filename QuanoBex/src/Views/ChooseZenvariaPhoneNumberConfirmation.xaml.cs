/*
 * Code-behind for a view compiled from XAML; its constructor only loads that markup.
 */
using QuanoBex.Controls;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ChooseZenvariaPhoneNumberConfirmation
  {
    public ChooseZenvariaPhoneNumberConfirmation()
    {
      // Named elements from the XAML stay null until this call returns.
      InitializeComponent();
    }
  }
}
