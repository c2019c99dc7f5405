/*
 * Activates the customer on the server and, on success, finishes the local account setup.
 * ActivateCustomerAsync calls the activation repository only while AppModel has no customer
 * primary key, and stores any key the server returns. On success it copies the activation phone
 * number and password into the existing-account fields, refreshes shared user data, clears the
 * access token, sends an analytics event and registers the push token. On failure it uses the
 * inherited IsResponseCanceledOrTimedOut and ShowErrorDetails helpers to show one dialog.
 */
using System;
using System.Threading.Tasks;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.Activation;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using System.Linq;
using Prism.Services;
using Prism.Navigation;

namespace Zenvaria.ViewModels.ViewModels.Base
{
	public class CustomerActivationViewModelBase : PersistentSettingsViewModelBase
	{
		ICustomerActivationRepository CustomerActivationRepository { get; }

		protected IAnalyticRepository AnalyticRepository { get; }

		IPushNotificationService PushNotificationService { get; }

		public CustomerActivationViewModelBase(IDeviceService deviceService,
											   INavigationService navigationService,
												IPageDialogService pageDialogService,
												IAppModel appModel,
											   ICustomerActivationRepository customerActivationRepository,
											   IPushNotificationService pushNotificationService,
											   IAnalyticRepository analyticRepository,
											   ILoggerService loggerService,
                                               ISharedLibraryService sharedLibraryService) : base(deviceService, navigationService, pageDialogService, appModel, loggerService, sharedLibraryService)
		{
			CustomerActivationRepository = customerActivationRepository;
			AnalyticRepository = analyticRepository;
			PushNotificationService = pushNotificationService;
		}

		protected async Task<bool> ActivateCustomerAsync()
		{
			const string dialogTitle = "Customer Activation Issue";
			const string dialogMessage = @"The activation request failed. Please contact customer service at 1-800-555-0199.";

			// Starts as null so that, when the request is skipped, the success check below fails.
			// The method then falls through to the error dialog and returns false.
			var response = default(DataStructures.Models.Base.ZenvariaWebApiRestResponse);

			if (string.IsNullOrWhiteSpace(AppModel.ActivationInfo.CustomerPrimaryKey))
			{
				response = await CustomerActivationRepository.ActivateCustomerAsync();

				if (response is DataStructures.Models.Activation.CustomerActivationResponse customerActivationResponse)
				{
					// The key is stored whenever the server returns one, even if the response is
					// not successful. A later call will then skip the request.
					if (customerActivationResponse.CustomerPrimaryKey != null)
					{
						AppModel.ActivationInfo.CustomerPrimaryKey = customerActivationResponse.CustomerPrimaryKey;
					}
				}
			}

			if (response?.IsSuccessful == true)
			{
                AppModel.ExistingAccountPhoneNumber = AppModel.ActivationInfo.ZenvariaPhoneNumber;
                AppModel.ExistingAccountPassword = AppModel.ActivationInfo.Customer.Password;
                SharedLibraryService.UpdateUserData();
                
                AppModel.AccessToken = null; // wait until activation is completely finished and login

                string productFeature = null;
				// Only the first product feature is reported. With no features, the event is sent
				// with a null value.
				if (AppModel.ActivationInfo.ProductFeatures.Any())
				{
					productFeature = AppModel.ActivationInfo.ProductFeatures.FirstOrDefault().ToString();
				}

                AnalyticRepository.SendEvent("ZenvariaAccountCreation_Activated", productFeature);

				// Push registration is awaited last. If it throws, the method does not reach its
				// return statement.
				await PushNotificationService.RegisterPushTokenAsync();

				return true;
			}
			
			var errorDetails = new ErrorDetails
			{
				Title = dialogTitle,
				Message = dialogMessage,
			};

			// The null check matters: the helper returns true for null, so without the check a
			// skipped request would return false with no dialog. For a timeout, the helper has
			// already shown its own dialog, so returning here avoids showing a second one.
			if (response != null && IsResponseCanceledOrTimedOut(response))
			{
				return false;
			}

			AnalyticRepository.SendErrorCategory("ZenvariaAccountCreation_ApiException", errorDetails.Message);
			ShowErrorDetails(errorDetails);

			return false;
		}
	}
}
