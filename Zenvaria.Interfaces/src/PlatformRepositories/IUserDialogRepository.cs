/*
 * Declares user dialogs: an alert, a yes/no confirmation returning the choice, and progress
 * indicators. Progress returns IDisposable so callers can scope it with using; one overload also
 * takes a CancellationTokenSource.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Zenvaria.Interfaces.PlatformRepositories
{
    public interface IUserDialogRepository
    {
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);

        IDisposable Progress(CancellationTokenSource tokenSource, string title);

        IDisposable Progress(string title);
    }
}
