/*
 * Implements the settings store over Xamarin.Essentials Preferences, with one read overload and
 * one write overload per value type. Types that Preferences handles natively pass straight
 * through, and decimal and Guid are converted to and from strings. Every write goes through Set,
 * which reports success to the caller. A null file name selects the default shared preferences.
 */
using System;
using System.Globalization;
using Xamarin.Essentials;
using Zenvaria.Interfaces.PlatformRepositories;

namespace QuanoBex.Droid.Repositories.AppModel
{
    /// <summary>
    /// Keeps the settings in the app's preferences; the file name is the preferences' shared name.
    /// Decimal and Guid values are stored as invariant text.
    /// </summary>
    public class SettingRepository_Droid : ISettingRepository
    {
        /// <summary>
        /// ContainsKey is checked first so that a missing key yields defaultValue. A stored value
        /// is parsed with the invariant culture, so "12.5" reads back as 12.5 whatever the device
        /// locale. Text that does not parse throws.
        /// </summary>
        public decimal GetValueOrDefault(string key, decimal defaultValue, string fileName = null) =>
            Preferences.ContainsKey(key, fileName) ? decimal.Parse(Preferences.Get(key, "0", fileName), CultureInfo.InvariantCulture) : defaultValue;

        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null) => Preferences.Get(key, defaultValue, fileName);

        public long GetValueOrDefault(string key, long defaultValue, string fileName = null) => Preferences.Get(key, defaultValue, fileName);

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null) => Preferences.Get(key, defaultValue, fileName);

        public int GetValueOrDefault(string key, int defaultValue, string fileName = null) => Preferences.Get(key, defaultValue, fileName);

        public float GetValueOrDefault(string key, float defaultValue, string fileName = null) => Preferences.Get(key, defaultValue, fileName);

        public DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null) => Preferences.Get(key, defaultValue, fileName);

        /// <summary>
        /// A missing key returns null and an unparsable value fails TryParse, so both cases fall
        /// back to defaultValue instead of throwing.
        /// </summary>
        public Guid GetValueOrDefault(string key, Guid defaultValue, string fileName = null) =>
            Guid.TryParse(Preferences.Get(key, null, fileName), out var value) ? value : defaultValue;

        public double GetValueOrDefault(string key, double defaultValue, string fileName = null) => Preferences.Get(key, defaultValue, fileName);

        /// <summary>
        /// The value is written as invariant text so the decimal reader above can parse it back. A
        /// locale-formatted "12,5" would not parse.
        /// </summary>
        public bool AddOrUpdateValue(string key, decimal value, string fileName = null) => Set(() => Preferences.Set(key, value.ToString(CultureInfo.InvariantCulture), fileName));

        public bool AddOrUpdateValue(string key, bool value, string fileName = null) => Set(() => Preferences.Set(key, value, fileName));

        public bool AddOrUpdateValue(string key, long value, string fileName = null) => Set(() => Preferences.Set(key, value, fileName));

        public bool AddOrUpdateValue(string key, string value, string fileName = null) => Set(() => Preferences.Set(key, value, fileName));

        public bool AddOrUpdateValue(string key, int value, string fileName = null) => Set(() => Preferences.Set(key, value, fileName));

        public bool AddOrUpdateValue(string key, float value, string fileName = null) => Set(() => Preferences.Set(key, value, fileName));

        public bool AddOrUpdateValue(string key, DateTime value, string fileName = null) => Set(() => Preferences.Set(key, value, fileName));

        /// <summary>
        /// Guid.ToString() gives the hyphenated form, which Guid.TryParse on the read side accepts.
        /// </summary>
        public bool AddOrUpdateValue(string key, Guid value, string fileName = null) => Set(() => Preferences.Set(key, value.ToString(), fileName));

        public bool AddOrUpdateValue(string key, double value, string fileName = null) => Set(() => Preferences.Set(key, value, fileName));

        public void Remove(string key, string fileName = null) => Preferences.Remove(key, fileName);

        public void Clear(string fileName = null) => Preferences.Clear(fileName);

        public bool Contains(string key, string fileName = null) => Preferences.ContainsKey(key, fileName);

        /// <summary>
        /// Turns each write into the bool the interface expects. The result is always true, and any
        /// exception thrown by the write propagates to the caller.
        /// </summary>
        bool Set(Action write)
        {
            write();
            return true;
        }
    }
}
