/*
 * Declares the app's persisted state: model version and migration, credentials and tokens, locale,
 * push-token bookkeeping, current page, selected phone number area and city, accepted agreements,
 * permission flags, crash details, activation info and environment. It extends IPersistedModel, so
 * ResetModel applies to it.
 */
using System;
using System.Collections.Generic;
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.Models.AppModel.Persisted;

namespace Zenvaria.Interfaces.Repositories.AppModel
{
    public interface IAppModel : IPersistedModel
    {
        int AppModelVersion { get; set; }
        Zenvaria.DataStructures.Enums.Migration.VersionMigration VersionMigration { get; set; }

        /// <summary>
        /// Read-only, unlike the phone number and password it sits beside.
        /// </summary>
        bool HasExistingCredentials { get; }
        string ExistingAccountPhoneNumber { get; set; }
        string ExistingAccountPassword { get; set; }
        string RequestToken { get; set; }
        string AccessToken { get; set; }
        string UserLocale { get; set; }
        DateTime TeloInstallationTimeStamp { get; set; }
        /// <summary>
        /// Get-only like UserState and ActivationInfo; callers mutate the returned objects rather
        /// than replace them.
        /// </summary>
        PersistedPushToken PushNotificationToken { get; }
        bool PushNotificationTokenHasBeenSent { get; set; }
        List<PersistedDeletePushToken> ToDeleteQueuePushToken { get; set; }
        PersistedUserState UserState { get; }

        AppPages CurrentPage { get; set; }

        string SelectedZenvariaPhoneNumberAreaCode { get; set; }
        string SelectedZenvariaPhoneNumberCity { get; set; }

        /// <summary>
        /// The LteAdapter variants below keep a separate flag per agreement.
        /// </summary>
        bool AcceptedLimitationsOf911 { get; set; }
        bool AgreedToTermsAndConditions { get; set; }
        bool AcceptedDifferencesOfZenvaria911 { get; set; }
        bool AcceptedRead911Description { get; set; }
        bool AcceptedZenvariaInEnglishOnly { get; set; }
        bool AgreedToTermsAndConditionsLteAdapter { get; set; }
        bool AcceptedLimitationsOf911LteAdapter { get; set; }
        bool AcceptedDifferencesOfZenvaria911LteAdapter { get; set; }
        bool AcceptedRead911DescriptionLteAdapter { get; set; }
        bool AcceptedZenvariaInEnglishOnlyLteAdapter { get; set; }

        bool NotifPermRetrievedOnce { get; set; }
        bool BluetoothPermRetrievedOnce { get; set; }
        
        string CrashMessage { get; set; }
        string CrashId { get; set; }

        PersistedActivationInfo ActivationInfo { get; }

        bool HasNoCamera { get; set; }
        Environments Environment { get; set; }

        void InitializeAppModel();
    }
}
