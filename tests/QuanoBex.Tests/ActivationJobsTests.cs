/*
 * Drives the host app through login, logout, the Login page's legal links and the new-customer
 * activation. It types scripted taps and entries into a HostSession started with a local backend,
 * then checks the rendered screen text, the current page title, the app model resolved from the
 * container and the backend's recorded state. ToServiceAddress is the shared prefix that walks
 * activation up to the address page. The AndroidHostBridge collection keeps these tests from
 * running in parallel with other classes that share the same host.
 */
using System.Linq;
using AndroidHost;
using Prism.Ioc;
using Xunit;
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.Repositories.AppModel;

namespace QuanoBex.Tests
{
    /// <summary>Log in, log out, the Login page's links and the new-customer activation, typed into the host with the backend stand-in.</summary>
    [Collection("AndroidHostBridge")]
    public class ActivationJobsTests
    {
        /// <summary>
        /// Tapped by their full text, together with Aware, just before I AGREE TO THE TERMS AND
        /// CONDITIONS, both in ToServiceAddress and in the error-message test.
        /// </summary>
        const string Agree = "I agree to the Standard Terms and Conditions above.";
        const string Aware = "I am aware of and understand the limitations of dialing 911 to reach emergency services using the Zenvaria service, as described here: www.provider.example/911 and as set forth in Section 9 of the these Standard Terms and Conditions.";

        /// <summary>New customer up to the service address page, with device 4F21A02.</summary>
        static void ToServiceAddress(HostSession s) => s.Type("tap ACTIVATE A NEW ZENVARIA DEVICE", "tap Start activation >>", "tap I HAVE THIS",
            "tap I AM NEAR TELO", "tap QR CODE NOT WORKING?", "type ZenvariaTextEntryActivationCode 4F21A02", "tap NEXT", "wait 1",
            "tap " + Agree, "tap " + Aware, "tap I AGREE TO THE TERMS AND CONDITIONS",
            "type ZenvariaTextEntryFirstName Ana", "type ZenvariaTextEntryLastName Lopez", "type ZenvariaTextEntryEmail ana@example.com",
            "type ZenvariaTextEntryContactPhoneNumber (925) 555-0199", "tap NEXT",
            "type ShowHidePasswordEntryPwd secret-9", "type ShowHidePasswordEntryConfirmPwd secret-9", "tap NEXT");

        /// <summary>
        /// With only a phone number typed, LOG IN is still disabled. A wrong password shows the
        /// unrecognised-credentials alert, and a later restart reaches the dashboard without
        /// another login.
        /// </summary>
        [Fact]
        public void LogInShowsTheDashboardAndStoredCredentialsOpenItOnTheNextStart()
        {
            // StartWithBackend returns the backend through out. The using declaration on the next
            // line is disposed first, so the backend closes before the session.
            using var session = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            session.Type("tap MANAGE AN EXISTING ZENVARIA DEVICE", "type ZenvariaTextEntryPhoneNumber 9255550100");
            Assert.Contains("[LOG IN] (disabled)", session.Screen());
            // The only difference from the later LogIn call is the password argument, so the
            // refusal comes from the password alone.
            session.LogIn(password: "wrong");
            Assert.Contains("don't recognize", session.Screen());
            session.Type("tap OK");
            session.LogIn();
            // After NOT NOW on this page, "back" is what reaches the dashboard.
            Assert.Equal("== PermissionForPushNotifications ==", session.Page());  // the first dashboard opens it
            session.Type("tap NOT NOW", "back");
            Assert.Equal("== Dashboard: Dashboard ==", session.Page());
            // The account number entered as plain digits is shown on the dashboard grouped with
            // spaces.
            Assert.Contains("925 555 0100", session.Screen());

            // Restart opens a new session. Finding the dashboard after a short wait, with no LogIn
            // step, shows that the credentials kept by the first run were used.
            using var again = session.Restart();
            again.Input("wait 1");
            Assert.Equal("== Dashboard: Dashboard ==", again.Page());
        }

        [Fact]
        public void LogOutReturnsToStartHereWithoutCredentials()
        {
            using var session = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            session.LogIn();
            // NOT NOW clears the notification permission page, and the wait gives the logout
            // navigation time to finish before the page is read.
            session.Type("tap NOT NOW", "tap Log out", "wait 1");
            Assert.Equal("== StartHere ==", session.Page());
            // Reads the app model from the app's own container, so the check sees the stored login
            // fields the app cleared, accepting either null or empty.
            var app = ContainerLocator.Current.Resolve<IAppModel>();
            Assert.True(string.IsNullOrEmpty(app.ExistingAccountPhoneNumber) && string.IsNullOrEmpty(app.ExistingAccountPassword));
        }

        [Fact]
        public void TermsAndPrivacyLinksOnLoginOpenTheirPages()
        {
            using var session = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            // Each link opens a country picker, and the country picks the page suffix: United
            // States gives terms.us, and Canada on the privacy link gives privacy.ca.
            session.Type("tap MANAGE AN EXISTING ZENVARIA DEVICE", "tap Terms and Conditions", "tap United States");
            // Assert.Matches treats the concatenated URL as a regular-expression pattern searched
            // for in the screen text.
            Assert.Matches("WebView: " + backend.Url + "/pages/terms.us", session.Screen());
            session.Type("back", "tap Privacy Policy", "tap Canada");
            Assert.Matches("WebView: " + backend.Url + "/pages/privacy.ca", session.Screen());
        }

        /// <summary>
        /// Walks the whole new-customer path: contact details, address with city lookup,
        /// phone-number choice and reservation, a declined card followed by a paid one, and finally
        /// a product choice that lands on the connection-type page.
        /// </summary>
        [Fact]
        public void NewCustomerActivationReachesTheCardPageAndGoesOnOncePaid()
        {
            using var session = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            ToServiceAddress(session);
            Assert.Equal("== ServiceAddress ==", session.Page());
            // The contact number typed with parentheses, a space and a dash is stored as digits
            // only.
            Assert.Equal("9255550199", ContainerLocator.Current.Resolve<IAppModel>().ActivationInfo.Customer.PhoneNumber);
            // The half-second wait gives the postal-code lookup time to fill the city field
            // checked next.
            session.Type("type ZenvariaTextEntryAddress1 12 main st", "type ZenvariaTextEntryPostalCode 94583", "wait 0.5");
            Assert.Contains("<ZenvariaTextEntryCity: San Ramon>", session.Screen());
            // detaildisclosure opens the phone-number info popup, which is closed before the area
            // code is typed.
            session.Type("tap NEXT", "wait 0.5", "tap detaildisclosure");
            Assert.Equal("== ZenvariaPhoneNumberInfoPopup (popup) ==", session.Page());
            // Picks an area code, a city and one of the offered numbers. The one-second wait lets
            // the reservation and account creation reach the backend before its state is read.
            session.Type("tap OK", "type AreaCodeEntry 925", "tap San Ramon", "tap NEXT", "wait 0.5", "tap 925-555-0102", "tap CONFIRM NUMBER", "wait 1");
            Assert.Equal("== PremierTrialDisclaimer ==", session.Page());  // CA
            // Confirms the backend recorded the activation: the device with the code from
            // ToServiceAddress is marked activated, and the account under the chosen number holds
            // the password typed there.
            lock (backend.State)
            {
                Assert.True(backend.State.Seed.Devices.Single(d => d.Code == "4F21A02").Activated);
                Assert.Equal("secret-9", backend.State.AccountByPhone("9255550102").Password);
            }
            session.Type("tap NEXT", "wait 1");
            Assert.Equal("== CreditCardInfo ==", session.Page());
            // A second wait with nothing typed shows that the card page does not move on by itself
            // while billing is unpaid.
            session.Input("wait 1");
            Assert.Equal("== CreditCardInfo ==", session.Page());  // unpaid: the page reports nothing
            // CardBillingPaid is still false, so this first save is declined with the alert
            // checked next.
            session.Type("type Card number 4111111111111111", "type MM/YY 12/30", "tap Save card", "wait 1");
            Assert.Contains("!! An error occured The card could not be charged. Payment not completed. [OK]", session.Screen());  // declined
            // From here the backend treats the card as paid. The same card is entered again on the
            // next line, and this time it reaches ChooseProductFeatures.
            backend.State.CardBillingPaid = true;
            session.Type("tap OK", "type Card number 4111111111111111", "type MM/YY 12/30", "tap Save card", "wait 1");  // sent once more, now paid
            Assert.Equal("== ChooseProductFeatures ==", session.Page());
            // Choosing the adapter product adds GtcLteAdapter to the activation's feature list,
            // which is asserted after navigation.
            session.Type("tap Telo & 4G Adapter", "tap START ACTIVATION", "wait 0.5");
            Assert.Equal("== TeloConnectionType ==", session.Page());
            Assert.Contains(ProductFeaturesEnum.GtcLteAdapter, ContainerLocator.Current.Resolve<IAppModel>().ActivationInfo.ProductFeatures);
        }

        /// <summary>
        /// Each mistake is corrected just far enough to reach the next one: a malformed device
        /// code, a code the backend refuses, a missing last name, a bad e-mail, an over-long last
        /// name, mismatched passwords and an area code the lookup rejects.
        /// </summary>
        [Fact]
        public void HarmlessMistakesShowTheCodesMessages()
        {
            using var session = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            session.Type("tap ACTIVATE A NEW ZENVARIA DEVICE", "tap Start activation >>", "tap I HAVE THIS", "tap I AM NEAR TELO",
                "tap QR CODE NOT WORKING?", "type ZenvariaTextEntryActivationCode ZZZZZZZ", "tap NEXT", "wait 1");
            // The two rejected codes give different messages: this one says the text isn't a valid
            // device ID, while the next code opens a Device ID Issue alert.
            Assert.Contains("isn't a valid device ID", session.Screen());
            session.Type("tap OK", "type ZenvariaTextEntryActivationCode 1234567", "tap NEXT", "wait 1");
            Assert.Contains("!! Device ID Issue", session.Screen());
            Assert.Equal("", ContainerLocator.Current.Resolve<IAppModel>().ActivationInfo.DeviceCode);  // a rejected id is not stored
            session.Type("tap OK", "type ZenvariaTextEntryActivationCode 4F21A02", "tap NEXT", "wait 1",
                "tap " + Agree, "tap " + Aware, "tap I AGREE TO THE TERMS AND CONDITIONS", "type ZenvariaTextEntryFirstName Ana", "type ZenvariaTextEntryEmail ana@");
            Assert.Contains("[NEXT] (disabled)", session.Screen());  // missing last name, bad e-mail
            // Thirty-three characters is the shortest last name over the 32-character limit, so
            // NEXT stays disabled even though the e-mail and phone are now valid.
            session.Type("type ZenvariaTextEntryLastName " + new string('x', 33), "type ZenvariaTextEntryEmail ana@example.com", "type ZenvariaTextEntryContactPhoneNumber 9255550199");
            Assert.Contains("[NEXT] (disabled)", session.Screen());  // a last name over 32 characters
            session.Type("type ZenvariaTextEntryLastName Lopez", "tap NEXT", "type ShowHidePasswordEntryPwd secret-9", "type ShowHidePasswordEntryConfirmPwd secret-8");
            Assert.Contains("Passwords need to match", session.Screen());
            Assert.Contains("[NEXT] (disabled)", session.Screen());
            // Area code 000 is typed after a valid address, so the error shown comes from the
            // number lookup.
            session.Type("type ShowHidePasswordEntryConfirmPwd secret-9", "tap NEXT", "type ZenvariaTextEntryAddress1 12 main st",
                "type ZenvariaTextEntryPostalCode 94583", "wait 0.5", "tap NEXT", "wait 0.5", "type AreaCodeEntry 000", "wait 0.5");
            Assert.Contains("An Error Occurred", session.Screen());
        }
        /// <summary>
        /// Covers address verification with a correction, renewal of a revoked token, the square
        /// NEXT button, a city-missing event raised off the main thread, and a number reserved by
        /// someone else before confirmation.
        /// </summary>
        [Fact]
        public void AddressCorrectionsEndRevokedTokensAreRenewedAndATakenNumberIsRefused()
        {
            using var session = HostTest.StartWithBackend(out var backend);
            using var _ = backend;
            ToServiceAddress(session);
            // An address the backend cannot verify asks once; a correctable one is corrected, sent again and verified.
            session.Type("type ZenvariaTextEntryAddress1 12 main st", "type ZenvariaTextEntryPostalCode 12345", "type ZenvariaTextEntryCity Nowhere",
                "tap California", "tap NEXT", "wait 0.5");
            // A postal code and city that don't agree bring up the possibly-invalid alert. Review
            // returns to the form, and a matching postal code then lets NEXT pass on to number
            // choice.
            Assert.Contains("!! Possibly Invalid Address", session.Screen());
            session.Type("tap Review", "type ZenvariaTextEntryPostalCode 94583", "wait 0.5", "tap NEXT", "wait 0.5");
            Assert.Equal("== ChooseZenvariaPhoneNumber ==", session.Page());
            var address = ContainerLocator.Current.Resolve<IAppModel>().ActivationInfo.Address;
            // The address the backend verified comes back corrected: the street is capitalised,
            // the city is taken from the postal code and a Zip4 is added.
            Assert.Equal(("12 Main St", "San Ramon", "5000"), (address.StreetAddress, address.City, address.Zip4));

            // A revoked token answers 401: the app fetches a new one and asks again.
            lock (backend.State) backend.State.Sessions.Clear();
            session.Type("type AreaCodeEntry 925", "wait 0.5");
            Assert.Contains("  - San Ramon", session.Screen());
            lock (backend.State) Assert.Single(backend.State.Sessions);

            // The NEXT button declared IsRounded="False" is square; cities reported missing from another thread clear the city on the main thread.
            session.Type("tap San Ramon");
            // Reaches the visible page through the NavigationPage used as MainPage. The casts rely
            // on this page's content being a StackLayout holding exactly one gradient button.
            var page = (Xamarin.Forms.ContentPage)((Xamarin.Forms.NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage;
            Assert.Equal(0, ((Xamarin.Forms.StackLayout)page.Content).Children.OfType<QuanoBex.Controls.ZenvariaGradientButton>().Single().CornerRadius);
            var onMainThread = new System.Collections.Generic.List<bool>();
            ((Xamarin.Forms.Label)page.FindByName("CityPickerLabel")).PropertyChanged += (_, e) => { if (e.PropertyName == "Text") onMainThread.Add(Android.App.AndroidHostBridge.MainThread.IsMainThread); };
            // Publishes the event with false from a separate thread. Join makes sure Publish has
            // returned before the wait lets any posted work run.
            var publisher = new System.Threading.Thread(() => ContainerLocator.Current.Resolve<Prism.Events.IEventAggregator>().GetEvent<Zenvaria.ViewModels.Events.CitiesRetrievedForAreaCodeEvent>().Publish(false));
            publisher.Start();
            publisher.Join();
            session.Type("wait 0.5");
            // Exactly one Text change happened, and it ran on the main thread.
            Assert.Equal(new[] { true }, onMainThread);

            // A number someone else reserved meanwhile is refused with the backend's message.
            session.Type("tap Danville", "tap San Ramon", "tap NEXT", "wait 0.5");
            // The number is reserved after the list is shown but before confirmation, so the app
            // only learns of it when CONFIRM NUMBER is sent.
            lock (backend.State) backend.State.Reserve("9255550102", "another-purchaser");
            session.Type("tap 925-555-0102", "tap CONFIRM NUMBER", "wait 1");
            Assert.Contains("!! Number Reservation Issue The number 9255550102 is no longer available.", session.Screen());
            // The refused reservation leaves the app on the confirmation page.
            Assert.Equal("== ChooseZenvariaPhoneNumberConfirmation ==", session.Page());
        }
    }
}
