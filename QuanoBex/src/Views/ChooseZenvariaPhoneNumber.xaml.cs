/*
 * A phone-number selection page that, while on screen, listens for the cities-retrieved event and
 * either moves focus to the city picker or clears the city label. Subscription in OnAppearing and
 * removal in OnDisappearing keep the handler active only while the page is shown.
 */
using System;
using Prism.Events;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Zenvaria.ViewModels.Events;


namespace QuanoBex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseZenvariaPhoneNumber : ContentPage
    {
        public ChooseZenvariaPhoneNumber(IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Subscribing on every appearance relies on the matching Unsubscribe in
            // OnDisappearing; otherwise each reappearance would add another subscription.
            EventAggregator.GetEvent<CitiesRetrievedForAreaCodeEvent>().Subscribe(CitiesRetrievedForAreaCode);

            AreaCodeEntry.SetFocus();
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            EventAggregator.GetEvent<CitiesRetrievedForAreaCodeEvent>().Unsubscribe(CitiesRetrievedForAreaCode);
        }


        IEventAggregator EventAggregator { get; }

        
        /// <summary>
        /// True means the area code yielded cities; false blanks the city label instead.
        /// </summary>
        void CitiesRetrievedForAreaCode(bool validNpa)
        {
            if (validNpa)
            {
                // Focus (and the label below) is marshalled to the main thread because the event
                // may be published off the UI thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    CityPicker.Focus();
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    CityPickerLabel.Text = null;
                });
            }
        }


        /// <summary>
        /// Tapping forwards focus to the picker, which opens its selection.
        /// </summary>
        void OnCityPickerTapped(object sender, EventArgs e)
        {
            CityPicker.Focus();
        }
    }
}
