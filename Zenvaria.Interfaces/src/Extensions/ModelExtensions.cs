/*
 * Extension methods that read and change the persisted activation info, derive the country from
 * device info, and copy addresses and device info field by field. The feature checks test whether
 * the ProductFeatures list contains a feature. The feature mutators read that list, change it,
 * assign it back and return the same info so calls can be chained. Address copying comes in two
 * forms: one overwrites every field, the other takes only fields that hold text.
 */
using System.Linq;
using Zenvaria.DataStructures.Enums;
using Zenvaria.DataStructures.Models.DeviceInfo;
using Zenvaria.DataStructures.Models.States;
using Zenvaria.DataStructures.Models.Verification.Address;
using Zenvaria.Interfaces.Models.AppModel.Persisted;
using Zenvaria.Interfaces.Repositories.AppModel;

namespace Zenvaria.Interfaces.Extensions
{
    /// <summary>
    /// Reads and changes the product features and device data kept in the app model.
    /// </summary>
    public static class ModelExtensions
    {
        public static string GetMyxId(this PersistedActivationInfo info)
        {
            // A null info gives null, while an info whose DeviceCode is null or invalid gives an
            // empty string from GetMyxId.
            return info?.DeviceCode.GetMyxId();
        }

        public static bool HasTeloAir2Feature(this PersistedActivationInfo info)
        {
            // Unlike GetMyxId, this does not tolerate null: a null info throws
            // NullReferenceException when ProductFeatures is read.
            return info.ProductFeatures.Contains(ProductFeaturesEnum.TeloAir2);
        }

        /// <summary>
        /// Only a Telo Air 2 has Bluetooth.
        /// </summary>
        public static bool CanCommunicateOverBle(this PersistedActivationInfo info)
        {
            // Delegating to the feature check keeps the two answers from drifting apart.
            return info.HasTeloAir2Feature();
        }

        public static bool HasPhoneGenieFeature(this PersistedActivationInfo info)
        {
            return info.ProductFeatures.Contains(ProductFeaturesEnum.PhoneGenie);
        }

        public static bool HasLteAdapterFeature(this PersistedActivationInfo info)
        {
            return info.ProductFeatures.Contains(ProductFeaturesEnum.GtcLteAdapter);
        }

        /// <summary>
        /// True when no device type (Telo, Telo Air 2 or Phone Genie) has been chosen.
        /// </summary>
        public static bool HasUnknownTeloDevice(this PersistedActivationInfo info)
        {
            var features = info.ProductFeatures;
            // Only the three device features count, so a list holding just GtcLteAdapter still
            // returns true.
            return !features.Contains(ProductFeaturesEnum.TeloGould) && !features.Contains(ProductFeaturesEnum.TeloAir2) && !features.Contains(ProductFeaturesEnum.PhoneGenie);
        }

        public static PersistedActivationInfo AddFeature(this PersistedActivationInfo info, ProductFeaturesEnum feature)
        {
            var features = info.ProductFeatures;
            // The Contains check keeps the list free of duplicates, so adding a feature that is
            // already present leaves info as it was.
            if (!features.Contains(feature))
            {
                features.Add(feature);
                // Assigning the list back makes its setter run; an in-place Add alone would not
                // call it.
                info.ProductFeatures = features;
            }
            return info;
        }

        public static PersistedActivationInfo RemoveFeature(this PersistedActivationInfo info, ProductFeaturesEnum feature)
        {
            var features = info.ProductFeatures;
            // RemoveAll drops every copy of the feature. The list is assigned back only when
            // something was removed, so removing an absent feature leaves info untouched.
            if (features.RemoveAll(f => f == feature) > 0)
            {
                info.ProductFeatures = features;
            }
            return info;
        }

        public static PersistedActivationInfo ClearProductFeatures(this PersistedActivationInfo info)
        {
            // A new empty list is assigned rather than the old one being cleared, so the
            // property's setter runs.
            info.ProductFeatures = new System.Collections.Generic.List<ProductFeaturesEnum>();
            return info;
        }

        /// <summary>
        /// The country comes from the partner id's suffix ("..._CA" is Canada); anything else is the US.
        /// </summary>
        public static SupportedCountry DeviceCountry(this IDeviceInfo deviceInfo)
        {
            // Comparing with true turns a null deviceInfo or null PartnerId into the US. The
            // suffix test ignores case: "abc_ca" becomes "ABC_CA" and gives Canada.
            return deviceInfo?.PartnerId?.ToUpperInvariant().EndsWith("_CA") == true
                ? SupportedCountry.SupportedCountry_Canada
                : SupportedCountry.SupportedCountry_UnitedStates;
        }

        public static SupportedCountry DeviceCountry(this IAppModel appModel)
        {
            // Unlike the IDeviceInfo overload, this throws if appModel, ActivationInfo or
            // DeviceInfo is null.
            return appModel.ActivationInfo.DeviceInfo.DeviceCountry();
        }

        /// <summary>
        /// Copies the source's fields into this object.
        /// </summary>
        public static void Copy(this IAddress target, IAddress source)
        {
            // All six fields are overwritten, so null or empty source fields clear the target's
            // values.
            target.City = source.City;
            target.StateOrProvince = source.StateOrProvince;
            target.PostalCode = source.PostalCode;
            target.Zip4 = source.Zip4;
            target.StreetAddress = source.StreetAddress;
            target.StreetAddress2 = source.StreetAddress2;
        }

        /// <summary>
        /// True when any field holds text.
        /// </summary>
        public static bool AnyAssignedProperties(this IAddress address)
        {
            // Whitespace counts as text here, so a City of " " alone makes the result true.
            return new[] { address.City, address.StateOrProvince, address.PostalCode, address.Zip4, address.StreetAddress, address.StreetAddress2 }.Any(v => !string.IsNullOrEmpty(v));
        }

        /// <summary>
        /// Copies only the source's fields that hold text; the others keep their values.
        /// </summary>
        public static void CopyIfAssigned(this IAddress target, IAddress source)
        {
            // For example, a source City of "" keeps the target's City, while "Ottawa" replaces
            // it.
            if (!string.IsNullOrEmpty(source.City)) target.City = source.City;
            if (!string.IsNullOrEmpty(source.StateOrProvince)) target.StateOrProvince = source.StateOrProvince;
            if (!string.IsNullOrEmpty(source.PostalCode)) target.PostalCode = source.PostalCode;
            if (!string.IsNullOrEmpty(source.Zip4)) target.Zip4 = source.Zip4;
            if (!string.IsNullOrEmpty(source.StreetAddress)) target.StreetAddress = source.StreetAddress;
            if (!string.IsNullOrEmpty(source.StreetAddress2)) target.StreetAddress2 = source.StreetAddress2;
        }

        public static void Copy(this IDeviceInfo target, IDeviceInfo source)
        {
            // Only these four properties are copied; anything else on target is left as it is.
            target.PartnerId = source.PartnerId;
            target.CustomerType = source.CustomerType;
            target.PurchaserPrimaryKey = source.PurchaserPrimaryKey;
            target.Service = source.Service;
        }
    }
}
