/*
 * Stores an address as six string properties implementing IAddress. Each is read with an
 * empty-string default, so parts never written come back as "" rather than null.
 */
using Zenvaria.DataStructures.Models.Verification.Address;
using Zenvaria.Interfaces.Models.AppModel.Base;
using Zenvaria.Interfaces.PlatformRepositories;

namespace Zenvaria.Interfaces.Models.AppModel.Persisted
{
    public class PersistedAddress : PersistedModel, IAddress
    {
        public PersistedAddress(ISettingRepository settingRepository)
            : base(settingRepository)
        {
        }

        public string City
        {
            get { return GetValueOrDefault(string.Empty); }
            set { AddOrUpdateValue(value); }
        }
        public string StateOrProvince
        {
            get { return GetValueOrDefault(string.Empty); }
            set { AddOrUpdateValue(value); }
        }
        public string PostalCode
        {
            get { return GetValueOrDefault(string.Empty); }
            set { AddOrUpdateValue(value); }
        }
        /// <summary>
        /// Kept as its own key apart from PostalCode, so either can be set or left empty
        /// independently.
        /// </summary>
        public string Zip4
        {
            get { return GetValueOrDefault(string.Empty); }
            set { AddOrUpdateValue(value); }
        }
        public string StreetAddress
        {
            get { return GetValueOrDefault(string.Empty); }
            set { AddOrUpdateValue(value); }
        }
        public string StreetAddress2
        {
            get { return GetValueOrDefault(string.Empty); }
            set { AddOrUpdateValue(value); }
        }
    }
}
