/*
 * Supplies error-dialog helpers to view models that call the web API. IsResponseCanceledOrTimedOut
 * sorts a response into two cases. For a RequestTimeout (408) it shows a dialog itself, so callers
 * only need to show their own error when it returns false. ShowErrorDetails shows a title and
 * message through LoggerService.HandleExceptions and falls back to a generic message when given
 * null.
 */
using System;
using System.Net;
using Zenvaria.DataStructures.Models.Base;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Prism.Navigation;
using Prism.Services;

namespace Zenvaria.ViewModels.ViewModels.Base
{
	public class ErrorDetailsViewModelBase : AppModelViewModelBase
	{
        public ErrorDetailsViewModelBase(IDeviceService deviceService,
                                         INavigationService navigationService,
                                         IPageDialogService pageDialogService,
                                         IAppModel appModel,
                                         ISharedLibraryService sharedLibraryService,
                                         ILoggerService loggerService) : base(deviceService,
                                                                              navigationService,
                                                                              pageDialogService,
                                                                              appModel,
                                                                              sharedLibraryService,
                                                                              loggerService)
        {
        }

		/// <summary>
		/// A null response counts as canceled: it returns true without showing anything. Any status
		/// other than RequestTimeout returns false and leaves the dialog to the caller.
		/// </summary>
		protected bool IsResponseCanceledOrTimedOut(IZenvariaRestResponse response)
		{
            if (response == null)
            {
                return true;
            }

            if (response.HttpStatusCode == HttpStatusCode.RequestTimeout)
			{
                // A null or empty server message falls back to the fixed timeout text, so the
                // dialog is never blank.
                if (!string.IsNullOrEmpty(response.Message))
                {
                    ShowErrorDetails(GetErrorDetails(response));
                }
                else
                {
                    ShowErrorDetails(GetTimedOutErrorDetails());
                }
				return true;
			}

			return false;
		}

		private ErrorDetails GetErrorDetails(IZenvariaRestResponse response)
		{
            return new ErrorDetails
                {
                    Title = "Error",
                    Message = response.Message,
                    CanRetry = true
                };
		}

		protected void ShowErrorDetails(ErrorDetails errorDetails = null)
		{
            // ShowErrorDetails itself is synchronous. The awaited dialog call runs inside the
            // lambda given to HandleExceptions.
            LoggerService.HandleExceptions(async () =>
            {
                var details = errorDetails ?? new ErrorDetails
                {
                    Title = "An Error Occurred",
                    Message = "We're sorry but an error occurred while processing your request.",
                    CanRetry = true
                };

             await DisplayDialog(details.Title, details.Message);
            });
		}

		protected static ErrorDetails GetTimedOutErrorDetails()
		{
			return new ErrorDetails
			{
				Title = "Request Timed Out",
				Message = "A request expired without receiving a response from the Zenvaria servers. Please try again.",
				CanRetry = true
			};
		}

		/// <summary>
		/// Holds the title and message for a dialog. CanRetry defaults to true, and every factory
		/// here also sets it to true.
		/// </summary>
		protected class ErrorDetails
		{
			public string Title { get; set; }
			public string Message { get; set; }
			public bool CanRetry { get; set; } = true;
		}
	}
}
