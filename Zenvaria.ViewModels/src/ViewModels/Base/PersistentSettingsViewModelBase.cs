/*
 * Runs a settings save behind one command that subclasses customise. ProceedCommand calls Proceed,
 * which ignores taps while busy, marks the page busy, runs the overridable PersistSettings and
 * clears the flag afterwards in every case. An exception is logged and passed to
 * GetPersistenceErrorDetails, and only a non-null result is shown to the user.
 */
using System;
using System.Linq.Expressions;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Zenvaria.ViewModels.ViewModels.Base {
    public class PersistentSettingsViewModelBase : ErrorDetailsViewModelBase {
        public PersistentSettingsViewModelBase (IDeviceService deviceService, INavigationService navigationService,
                                                IPageDialogService pageDialogService, IAppModel appModel,
                                                ILoggerService loggerService, ISharedLibraryService sharedLibraryService)
            : base (deviceService, navigationService,
                    pageDialogService, appModel, sharedLibraryService, loggerService) { }

        private DelegateCommand _proceedCommand;

        /// <summary>
        /// Built on first read and then reused, so a single command keeps its can-execute tied to
        /// IsFormValid.
        /// </summary>
        public DelegateCommand ProceedCommand =>
            _proceedCommand ??
            (_proceedCommand = new DelegateCommand (Proceed)
          .ObservesCanExecute (() => IsFormValid));

        /// <summary>
        /// The base form is always valid and ignores writes, so the command stays enabled unless a
        /// subclass overrides this property.
        /// </summary>
        protected virtual bool IsFormValid {
            get => true;
            set { }
        }

        private void Proceed () {
            LogControlTapping ("Proceed data");

            // The busy check stops a second tap from starting another save while one is still
            // running.
            if (!IsBusy)
                try {
                    SetIsBusy ();

                    PersistSettings ();
                } catch (Exception e) {
                    LoggerService.Exception (e);

                    var errorDetails = GetPersistenceErrorDetails (e);

                    if (errorDetails != null)
                        ShowErrorDetails (errorDetails);
                } finally {
                    ClearIsBusy ();
                }
        }

        protected virtual void PersistSettings () { }

        protected virtual ErrorDetails GetPersistenceErrorDetails (Exception ex) => null;
    }
}
