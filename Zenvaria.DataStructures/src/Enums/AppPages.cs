/*
 * Identifies app screens by name; StartHere is fixed at 0, and each later member counts up by one
 * in declaration order.
 */
namespace Zenvaria.DataStructures.Enums
{
    public enum AppPages
    {
        /// <summary>
        /// The explicit zero makes StartHere the default value, so an unset AppPages field reads as
        /// StartHere.
        /// </summary>
        StartHere = 0,
        UserGuide,
        DebugMenu,
        DebugData,

        ScanLteQrCode,
        LteQrCodeNotWorking,

        ScanQrCode,
        QrCodeNotWorking,
        GenieQrCodeNotWorking,

        TermsAndConditions,
        TermsAndConditionsLte,

        CreateZenvariaAccount,
        CreateZenvariaAccountStep2,

        ServiceAddress,

        PremierTrialDisclaimer,

        ChooseZenvariaPhoneNumber,
        ChooseZenvariaPhoneNumberList,
        ChooseZenvariaPhoneNumberConfirmation,

        ZenvariaPhoneNumberInfoPopup,

        LteBillingPlanDetails,

        TeloConnectionType,
        ConnectToTeloWifi,
        ConnectToTeloWired,
        ConnectToTeloLte,
        ConnectingToTeloFailed,
        ConnectionToTeloCrashed,
        OpenWebPage,
        ChooseWifiFromTelo,
        EnterTeloWifiPassword,
        ConnectingToTeloWifiFailed,
        TeloStatus,
        LteStatus,
        LteStatusHelp,

        ConfiguringPhoneGenie,
        ConfiguringTelo,
        WaitWhileConfiguringPhoneGenie,
        WaitWhileConfiguringTelo,

        Login,
        ResetPassword,
        CreditCardInfo,
        LteBillingPlans,

        UpdateApp,

        ChooseProductFeatures,
        NewCustomerOptions,
        ZenvariaMarket,
        ChooseTeloType,

        Dashboard,
        DashboardOptions,
        GetNearbyTeloAir2,
        LteHistoricalData,

        ScanQrCodeHelp,
        ScanLteQrCodeHelp,

        PermissionForPushNotifications,
        PermissionForCamera,
        PermissionForBluetooth,

        GuideToStatusLights,
        PlayVoiceMessage,
        ConfirmVoiceMessage,

        ZenvariaRateUsPromptPopup,
        ZenvariaRateUsPopup,
        /// <summary>
        /// Unknown is not the last member: it is 60 and VerifyTeloDeviceId after it is 61, so
        /// inserting a member anywhere above shifts these numbers and any that are stored as
        /// integers.
        /// </summary>
        Unknown,
        /// <summary>
        /// Members appended at the end leave all existing numeric values unchanged.
        /// </summary>
        VerifyTeloDeviceId
    }
}
