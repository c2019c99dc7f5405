/*
 * Backs the page shown while a Telo finishes configuring. It exposes fixed instruction text and
 * marks WaitWhileConfiguringTelo as the current page on arrival. Its dashboard command first
 * uploads all records, then navigates to the dashboard as a new root.
 */
using System;
using Prism.Commands;
using Prism.Services;
using Prism.Navigation;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.DataStructures.Enums;
using Zenvaria.ViewModels.ViewModels.Base;
using Zenvaria.Interfaces.Services;

namespace Zenvaria.ViewModels.ViewModels
{
	public class WaitWhileConfiguringTeloViewModel : AppModelViewModelBase
	{
		/// <summary>
		/// Recomputed on every read. The blank line comes from the two Environment.NewLine values.
		/// </summary>
		public string Description => "It may take 10-30 minutes until it is ready for use." + Environment.NewLine + Environment.NewLine + "Wait till Zenvaria logo on the Telo lights up with a solid blue.";


		public WaitWhileConfiguringTeloViewModel(IDeviceService deviceService,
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

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
            AppModel.CurrentPage = AppPages.WaitWhileConfiguringTelo;
			
			base.OnNavigatedTo(parameters);
		}

		DelegateCommand _goToDashboardCommand;
		public DelegateCommand GoToDashboardCommand => _goToDashboardCommand ?? (_goToDashboardCommand = new DelegateCommand(GoToDashboard));

		private void GoToDashboard()
		{
			// The upload runs before and outside HandleExceptions. If it throws, navigation does
			// not happen and the exception leaves this method.
			SharedLibraryService.UploadAllRecords();

            LoggerService.HandleExceptions(async () =>
            {
			    await NavigateToNewRootUri("/NavigationPage/Dashboard");
            });
		}
	}
}
