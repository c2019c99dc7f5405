/*
 * Declares one view-model method that logs a control tap by its title.
 */
namespace Zenvaria.Interfaces.ViewModels
{
    public interface ILoggerViewModel
    {
        void LogControlTapping(string controlTitle);
    }
}
