using Xamarin.Forms;

namespace QuanoBex.Controls
{
    /// <summary>
    /// Password entry; the ShowHidePasswordEntryEffect adds the show/hide toggle on the platform.
    /// </summary>
    public class ShowHidePasswordEntry : Entry
    {
        public ShowHidePasswordEntry()
        {
            IsPassword = true;
        }
    }
}
