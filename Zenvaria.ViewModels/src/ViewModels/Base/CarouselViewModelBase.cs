/*
 * Holds the steps of a set-up carousel and the index of the step on screen, and turns the Previous
 * and Next commands into changes of that index. Subclasses pass their step list to the constructor
 * and override AfterLastItem. When Next is tapped on the final step, the command runs
 * AfterLastItem through LoggerService.HandleExceptions instead of moving. CurrentPosition is the
 * only state here: the commands change it, and both button visibility flags are computed from it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Zenvaria.Interfaces.Repositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using Zenvaria.Interfaces.Services;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;

namespace Zenvaria.ViewModels.ViewModels.Base
{
    /// <summary>
    /// One step of a set-up carousel.
    /// </summary>
    public class CarouselItem
    {
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public string ImageUri { get; set; }
        public bool IsOptional { get; set; }
        /// <summary>
        /// Gray unless a step's initializer sets another color; none of the step lists shown here
        /// set one.
        /// </summary>
        public Color SubTitleColor { get; set; } = Color.Gray;
        /// <summary>
        /// A null or empty SubTitle gives false, so a step can hide its subtitle line simply by
        /// leaving SubTitle unset.
        /// </summary>
        public bool ShowSubTitle => !string.IsNullOrEmpty(SubTitle);
    }

    /// <summary>
    /// Set-up steps shown one at a time: Previous and Next move between them, and Next on the last
    /// step goes on to what follows the steps.
    /// </summary>
    public abstract class CarouselViewModelBase : AppModelViewModelBase
    {
        private int _currentPosition;
        private DelegateCommand _previousCarouselViewCommand;
        private DelegateCommand _nextCarouselViewCommand;

        protected CarouselViewModelBase(IDeviceService deviceService,
                                        INavigationService navigationService,
                                        IPageDialogService pageDialogService,
                                        IAppModel appModel,
                                        ISharedLibraryService sharedLibraryService,
                                        ILoggerService loggerService,
                                        List<CarouselItem> items)
            : base(deviceService, navigationService, pageDialogService, appModel, sharedLibraryService, loggerService)
        {
            CarouselItemsSource = items;
        }

        public List<CarouselItem> CarouselItemsSource { get; }

        public int CurrentPosition
        {
            get => _currentPosition;
            // Setting the same value returns before any notification. A real change also raises
            // both visibility flags, because they are computed from the position and bindings
            // would otherwise keep stale values.
            set
            {
                if (_currentPosition == value) return;
                _currentPosition = value;
                RaisePropertyChanged(nameof(CurrentPosition));
                RaisePropertyChanged(nameof(IsPreviousButtonVisible));
                RaisePropertyChanged(nameof(IsNextButtonVisible));
            }
        }

        public bool IsPreviousButtonVisible => CurrentPosition > 0;

        /// <summary>
        /// With three steps, Next is visible at positions 0 and 1 and hidden at 2. With an empty
        /// list, Count - 1 is -1, so Next is never visible and a tap goes straight to
        /// AfterLastItem.
        /// </summary>
        public bool IsNextButtonVisible => CurrentPosition < CarouselItemsSource.Count - 1;

        public DelegateCommand PreviousCarouselViewCommand => _previousCarouselViewCommand ?? (_previousCarouselViewCommand = new DelegateCommand(() =>
        {
            // The guard keeps the position from going below zero even if the command is run while
            // the button is hidden.
            if (IsPreviousButtonVisible) CurrentPosition--;
        }));

        public DelegateCommand NextCarouselViewCommand => _nextCarouselViewCommand ?? (_nextCarouselViewCommand = new DelegateCommand(() =>
        {
            // On the last step the position stays where it is. This branch is the only caller of
            // AfterLastItem, so tapping Next repeatedly there runs AfterLastItem each time.
            if (IsNextButtonVisible) CurrentPosition++;
            else LoggerService.HandleExceptions(AfterLastItem);
        }));

        /// <summary>
        /// By default nothing happens after the last step, and the carousel simply stays on it.
        /// </summary>
        protected virtual Task AfterLastItem() => Task.CompletedTask;
    }
}
