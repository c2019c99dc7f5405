/*
 * A five-star rating control in which the two-way Rating property is the single source of truth
 * and the five Star properties hold image names derived from it. UpdateView recomputes those names
 * once at construction and again on every Rating change. Tap and pan gestures on the star images
 * set Rating from the digit that ends each image's AutomationId. When a tap or drag ends, the
 * control logs through an ILoggerViewModel taken from the binding context and then offers the
 * rating to Command.
 */
using GalriTo.DataStructures;
using System;
using System.Linq;
using System.Windows.Input;
using Zenvaria.Interfaces.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuanoBex.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZenvariaRateStarsPanel : StackLayout
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create("Command",
                typeof(ICommand),
                typeof(ZenvariaRateStarsPanel),
                default(ICommand));

        /// <summary>
        /// Two-way binding lets ratings chosen by gesture flow back to the bound source, and the
        /// change callback keeps the star image names in step with the rating.
        /// </summary>
        public static readonly BindableProperty RatingProperty =
            BindableProperty.Create("Rating",
                typeof(int),
                typeof(ZenvariaRateStarsPanel),
                default(int),
                BindingMode.TwoWay,
                propertyChanged: OnRatingPropertyChanged);

        /// <summary>
        /// Star1 to Star5 each hold an image name and are written only by UpdateView, so setting
        /// one directly is overwritten at the next rating change.
        /// </summary>
        public static readonly BindableProperty Star1Property =
            BindableProperty.Create("Star1",
                typeof(string),
                typeof(ZenvariaRateStarsPanel),
                default(string));

        public static readonly BindableProperty Star2Property =
            BindableProperty.Create("Star2",
                typeof(string),
                typeof(ZenvariaRateStarsPanel),
                default(string));

        public static readonly BindableProperty Star3Property =
            BindableProperty.Create("Star3",
                typeof(string),
                typeof(ZenvariaRateStarsPanel),
                default(string));

        public static readonly BindableProperty Star4Property =
            BindableProperty.Create("Star4",
                typeof(string),
                typeof(ZenvariaRateStarsPanel),
                default(string));

        public static readonly BindableProperty Star5Property =
            BindableProperty.Create("Star5",
                typeof(string),
                typeof(ZenvariaRateStarsPanel),
                default(string));
        
        public ZenvariaRateStarsPanel()
        {
            InitializeComponent();
            // The change callback does not run for the default Rating of 0, so without this call
            // the stars would keep null names until the first change.
            UpdateView();
        }

        public ICommand Command
        {
            get => (ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public int Rating
        {
            get => (int) GetValue(RatingProperty);
            set => SetValue(RatingProperty, value);
        }

        public string Star1
        {
            get => (string) GetValue(Star1Property);
            set => SetValue(Star1Property, value);
        }

        public string Star2
        {
            get => (string) GetValue(Star2Property);
            set => SetValue(Star2Property, value);
        }

        public string Star3
        {
            get => (string) GetValue(Star3Property);
            set => SetValue(Star3Property, value);
        }

        public string Star4
        {
            get => (string) GetValue(Star4Property);
            set => SetValue(Star4Property, value);
        }

        public string Star5
        {
            get => (string) GetValue(Star5Property);
            set => SetValue(Star5Property, value);
        }

        protected override void OnBindingContextChanged()
        {
            // A logger is stored only when the context implements ILoggerViewModel, and a later
            // context that does not implement it leaves the earlier logger in place.
            if (BindingContext is ILoggerViewModel vm)
            {
                LoggerViewModel = vm;
            }

            base.OnBindingContextChanged();
        }


        private static void OnRatingPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is ZenvariaRateStarsPanel ratingStarsPanel)
            {
                ratingStarsPanel.UpdateView();
            }
        }

        private void UpdateView()
        {
            // Rating n gives the first n stars the filled name and the rest the empty name; for
            // example, 3 fills Star1 to Star3. Values outside 0 to 5 match no case and leave the
            // previous names as they were.
            switch (Rating)
            {
                case 0:
                    Star1 = "star_blue_empty_icon";
                    Star2 = "star_blue_empty_icon";
                    Star3 = "star_blue_empty_icon";
                    Star4 = "star_blue_empty_icon";
                    Star5 = "star_blue_empty_icon";
                    break;
                case 1:
                    Star1 = "star_blue_icon";
                    Star2 = "star_blue_empty_icon";
                    Star3 = "star_blue_empty_icon";
                    Star4 = "star_blue_empty_icon";
                    Star5 = "star_blue_empty_icon";
                    break;
                case 2:
                    Star1 = "star_blue_icon";
                    Star2 = "star_blue_icon";
                    Star3 = "star_blue_empty_icon";
                    Star4 = "star_blue_empty_icon";
                    Star5 = "star_blue_empty_icon";
                    break;
                case 3:
                    Star1 = "star_blue_icon";
                    Star2 = "star_blue_icon";
                    Star3 = "star_blue_icon";
                    Star4 = "star_blue_empty_icon";
                    Star5 = "star_blue_empty_icon";
                    break;
                case 4:
                    Star1 = "star_blue_icon";
                    Star2 = "star_blue_icon";
                    Star3 = "star_blue_icon";
                    Star4 = "star_blue_icon";
                    Star5 = "star_blue_empty_icon";
                    break;
                case 5:
                    Star1 = "star_blue_icon";
                    Star2 = "star_blue_icon";
                    Star3 = "star_blue_icon";
                    Star4 = "star_blue_icon";
                    Star5 = "star_blue_icon";
                    break;
            }
        }

        private void PanGestureRecognizer_OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (sender is Image imageSender)
            {
                switch (e.StatusType)
                {
                    case GestureStatus.Running:
                        // The image's AutomationId must end in a digit, or int.Parse throws; that
                        // digit is the star where the drag began.
                        var currentStar = int.Parse(imageSender.AutomationId.Last().ToString());
                        var singleUnit = Width / 10;
                        // Dividing by a tenth of the width and then by 2 moves the rating one star
                        // per fifth of the panel width. For example, with Width 500, dragging 120
                        // right from star 2 gives 120 / 50 / 2 + 2 = 3.2, which becomes 3.
                        var modifyingAmount = e.TotalX / singleUnit / 2 + currentStar;
                        // Results that would round to zero or below, as when dragging left from star 1, become 1.
                        modifyingAmount = modifyingAmount > 0.5
                            ? Math.Round(modifyingAmount)
                            : 1;
                        // This caps drags past the fifth star at 5.
                        Rating = modifyingAmount > 5 ? 5 : (int) modifyingAmount;
                        break;
                    // The command runs only on Completed, not while the drag is Running, so a drag
                    // triggers it once with the final rating.
                    case GestureStatus.Completed:
                        LoggerViewModel?.LogControlTapping(imageSender.AutomationId);
                        RunCommandIfNeeded();
                        break;
                }
            }
        }

        private void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
        {
            if (sender is Image imageSender)
            {
                // A tap jumps straight to the tapped star's number, with no rounding.
                Rating = int.Parse(imageSender.AutomationId.Last().ToString());
                LoggerViewModel?.LogControlTapping(imageSender.AutomationId);
                RunCommandIfNeeded();
            }
        }

        private void RunCommandIfNeeded()
        {
            // The rating is passed as the command parameter, and a null Command is skipped.
            if (Command?.CanExecute(Rating) ?? false)
            {
                Command.Execute(Rating);
            }
            
            // The panel's own AutomationId is logged whether or not the command ran, after the
            // star image's id was logged by the caller.
            LoggerViewModel?.LogControlTapping(AutomationId);
        }

        /// <summary>
        /// The logger stays null until a matching binding context arrives, and the null-conditional
        /// calls then skip logging.
        /// </summary>
        private ILoggerViewModel LoggerViewModel { get; set; }
    }
}
