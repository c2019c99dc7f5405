/*
 * Hides the on-screen keyboard for the activity currently in front and clears focus, so no field
 * keeps it.
 */
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Zenvaria.Interfaces.PlatformRepositories.Keyboard;

namespace QuanoBex.Droid.PlatformRepositories.Keyboard
{
    public class KeyboardRepository_Droid : IKeyboardRepository
    {
        /// <summary>
        /// This is read on every use, so it follows whichever activity is current at that moment.
        /// </summary>
        Context CurrentContext => Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity;

        public void DismissKeyboard()
        {
            // Dismisses the Keyboard, if one exists
            var inputManager = CurrentContext.GetSystemService(Context.InputMethodService) as InputMethodManager;
            if (inputManager != null && CurrentContext is Android.App.Activity)
            {
                var activity = CurrentContext as Android.App.Activity;
                // With nothing focused, the token is null and the hide request has no window to
                // act on.
                var windowToken = activity.CurrentFocus?.WindowToken;
                inputManager.HideSoftInputFromWindow(windowToken, HideSoftInputFlags.None);

                // Clear focus on currently focused element
                activity.Window.DecorView.ClearFocus();
            }
        }
    }
}
