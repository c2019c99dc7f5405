/*
 * Declares one call that dismisses the on-screen keyboard on the current platform.
 */
namespace Zenvaria.Interfaces.PlatformRepositories.Keyboard
{
    public interface IKeyboardRepository
    {
        void DismissKeyboard();
    }
}
