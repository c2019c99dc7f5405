/*
 * Thin wrapper over the Acr.UserDialogs singleton. Alerts and confirmations return its tasks
 * unchanged, and the progress overloads return the loading overlay's handle as an IDisposable for
 * the caller to dispose.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Zenvaria.Interfaces.PlatformRepositories;

namespace QuanoBex.Droid.PlatformRepositories
{
    /// <summary>
    /// Alerts, confirmations and loading overlays through Acr.UserDialogs.
    /// </summary>
    public class UserDialogRepository_Droid : IUserDialogRepository
    {
        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            return UserDialogs.Instance.AlertAsync(message, title, okText, cancelToken);
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            return UserDialogs.Instance.ConfirmAsync(message, title, okText, cancelText, cancelToken);
        }

        /// <summary>
        /// The overlay's cancel button cancels the token source.
        /// </summary>
        public IDisposable Progress(CancellationTokenSource tokenSource, string title)
        {
            // Passing the method group ties the overlay to this particular source. The button
            // label is fixed here and is not taken from the caller.
            return UserDialogs.Instance.Loading(title, tokenSource.Cancel, "Cancel");
        }

        public IDisposable Progress(string title)
        {
            // No cancel action is given, so this overload offers no way to signal cancellation.
            // The overlay stays until the returned handle is disposed.
            return UserDialogs.Instance.Loading(title);
        }
    }
}
