/*
 * Holds the app's persisted state as properties whose getters and setters go through the inherited
 * GetValueOrDefault and AddOrUpdateValue. Consents, tokens and crash data are flat values, while
 * activation, push-token and user-state data are reached as child models. Enums are stored as ints
 * and lists as JSON strings. Setting CurrentPage or Environment also reports to the analytics
 * repository passed in, and InitializeAppModel clears session tokens while leaving consents and
 * saved credentials in place.
 */
using Zenvaria.DataStructures.Enums;
using Zenvaria.Interfaces.Models.AppModel.Base;
using Zenvaria.Interfaces.Models.AppModel.Persisted;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Repositories.AppModel;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Zenvaria.Interfaces.Models.AppModel
{
    public class AppModel : 
        PersistedModel,
        IAppModel
    {
        /// <summary>
        /// The base constructor finishes before this body runs, which matters because CrashId is
        /// read through the inherited accessors here.
        /// </summary>
        public AppModel(ISettingRepository settingRepository,
                        IAnalyticRepository analyticRepository)
            : base(settingRepository)
        {
            AnalyticRepository = analyticRepository;


            // A new GUID string is written only when none is read back, so a CrashId already held
            // is kept on every later construction.
            if(CrashId == null)
            {
                CrashId = Guid.NewGuid().ToString();
            }
            
        }

        private IAnalyticRepository AnalyticRepository { get; }
        /// <summary>
        /// Both stored values must contain non-whitespace text; for example, a saved phone number
        /// with a password of " " gives false.
        /// </summary>
        public bool HasExistingCredentials => !string.IsNullOrWhiteSpace(ExistingAccountPhoneNumber) && !string.IsNullOrWhiteSpace(ExistingAccountPassword);
        public int AppModelVersion { get { return GetValueOrDefault(0); } set { AddOrUpdateValue(value); } }
        // Same stored value as AppModelVersion: the enum steps 0-2 match the old version numbers.
        public Zenvaria.DataStructures.Enums.Migration.VersionMigration VersionMigration { get { return (Zenvaria.DataStructures.Enums.Migration.VersionMigration)AppModelVersion; } set { AppModelVersion = (int)value; } }
        public string ExistingAccountPhoneNumber { get { return GetValueOrDefault((string)null); } set { AddOrUpdateValue(value); } }
        public string ExistingAccountPassword { get { return GetValueOrDefault((string)null); } set { AddOrUpdateValue(value); } }
        public string RequestToken { get { return GetValueOrDefault((string)null); } set { AddOrUpdateValue(value); } }
        public string AccessToken { get { return GetValueOrDefault((string)null); } set { AddOrUpdateValue(value); } }
        public string UserLocale { get { return GetValueOrDefault((string)null); } set { AddOrUpdateValue(value); } }

        /// <summary>
        /// Reads DateTime.MinValue until a timestamp is written.
        /// </summary>
        public DateTime TeloInstallationTimeStamp { get { return GetValueOrDefault(DateTime.MinValue); } set { AddOrUpdateValue(value); } }

        public PersistedPushToken PushNotificationToken { get { return GetChildModel<PersistedPushToken>(); } }
        public bool PushNotificationTokenHasBeenSent { get { return GetValueOrDefault(false); } set { AddOrUpdateValue(value); } }
        public List<PersistedDeletePushToken> ToDeleteQueuePushToken
        {
            // The default is the JSON of an empty list, so an unset queue deserializes to an empty
            // list, not null. Each get builds a new list, so adding to it stores nothing until the
            // list is assigned back.
            get { return JsonConvert.DeserializeObject<List<PersistedDeletePushToken>>(GetValueOrDefault(JsonConvert.SerializeObject(new List<PersistedDeletePushToken>()))); }
            set
            {
                // The whole list is reserialized on each assignment; assigning null stores the
                // JSON text null, which the getter turns back into a null list.
                AddOrUpdateValue(JsonConvert.SerializeObject(value));
            }
        }
        public PersistedUserState UserState { get { return GetChildModel<PersistedUserState>(); } }

        public AppPages CurrentPage
        {
            // Reads AppPages.Unknown until a page is written.
            get { return (AppPages)GetValueOrDefault((int)AppPages.Unknown); }
            set
            {
                AddOrUpdateValue((int)value);

                // The store's result is ignored, so a view is sent on every assignment, even when
                // the page does not change. Enum.GetName gives null for a value outside AppPages.
                var pageName = Enum.GetName(typeof(AppPages), value);
                AnalyticRepository.SendView(pageName);
            }
        }
        public string SelectedZenvariaPhoneNumberAreaCode { get { return GetValueOrDefault((string)null); } set { AddOrUpdateValue(value); } }
        public string SelectedZenvariaPhoneNumberCity { get { return GetValueOrDefault((string)null); } set { AddOrUpdateValue(value); } }

        public bool AgreedToTermsAndConditions { get { return GetValueOrDefault(false); } set { AddOrUpdateValue(value); } }
        public bool AcceptedLimitationsOf911 { get { return GetValueOrDefault(false); } set { AddOrUpdateValue(value); } }
        public bool AcceptedDifferencesOfZenvaria911 { get { return GetValueOrDefault(false); } set { AddOrUpdateValue(value); } }
        public bool AcceptedRead911Description { get { return GetValueOrDefault(false); } set { AddOrUpdateValue(value); } }
        public bool AcceptedZenvariaInEnglishOnly { get { return GetValueOrDefault(false); } set { AddOrUpdateValue(value); } }

        /// <summary>
        /// A second set of the five consent flags, kept under separate properties so accepting one
        /// set leaves the other unchanged.
        /// </summary>
        public bool AgreedToTermsAndConditionsLteAdapter { get { return GetValueOrDefault(false); } set { AddOrUpdateValue(value); } }
        public bool AcceptedLimitationsOf911LteAdapter { get { return GetValueOrDefault(false); } set { AddOrUpdateValue(value); } }
        public bool AcceptedDifferencesOfZenvaria911LteAdapter { get { return GetValueOrDefault(false); } set { AddOrUpdateValue(value); } }
        public bool AcceptedRead911DescriptionLteAdapter { get { return GetValueOrDefault(false); } set { AddOrUpdateValue(value); } }
        public bool AcceptedZenvariaInEnglishOnlyLteAdapter { get { return GetValueOrDefault(false); } set { AddOrUpdateValue(value); } }

        public bool NotifPermRetrievedOnce { get { return GetValueOrDefault(false); } set { AddOrUpdateValue(value); } }
        public bool BluetoothPermRetrievedOnce { get { return GetValueOrDefault(false); } set { AddOrUpdateValue(value); } }
        public string CrashMessage { get { return GetValueOrDefault((string)null); } set { AddOrUpdateValue(value); } }
        public string CrashId { get { return GetValueOrDefault((string)null); } set { AddOrUpdateValue(value); } }

        public PersistedActivationInfo ActivationInfo { get { return GetChildModel<PersistedActivationInfo>(); } }

        public bool HasNoCamera
        {
            get { return GetValueOrDefault(false); }
            set { AddOrUpdateValue(value); }
        }

        public Environments Environment
        {
            // Reads Environments.Cp until an environment is written.
            get { return (Environments)GetValueOrDefault((int)Environments.Cp); }
            set
            {
                AddOrUpdateValue((int)value);

                // As with CurrentPage, the event is sent on every assignment and carries the enum
                // name, which is null for an undefined value.
                var envName = Enum.GetName(typeof(Environments), value);
                AnalyticRepository.SendEvent("ZenvariaChangedEnvironmentTo", envName);
            }
        }

        /// <summary>
        /// Nulls the access and request tokens, resets the camera flag and nulls the activation's
        /// CustomerPrimaryKey. Saved credentials, consents, CrashId and the push-token queue are
        /// left as they are.
        /// </summary>
        public void InitializeAppModel()
        {
            AccessToken = null;
            RequestToken = null;

            HasNoCamera = false;

            // With this check, nothing is written to the child when ActivationInfo is null.
            if(ActivationInfo != null)
            {
                ActivationInfo.CustomerPrimaryKey = null;
            }
        }
    }
}
