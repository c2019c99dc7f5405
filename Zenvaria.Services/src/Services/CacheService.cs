using System;
using System.Collections.Generic;
using Zenvaria.Interfaces.PlatformRepositories;
using Zenvaria.Interfaces.Services;
using Newtonsoft.Json;
using Zenvaria.DataStructures.Enums;

namespace Zenvaria.Services.Services
{
    /// <summary>
    /// Defines Offline data methods for preparing data for accessing ZenvariaRestful
    /// </summary>
    public class CacheService : ICacheService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CacheService"/> class.
        /// </summary>
        /// <param name="settingRepository"><see cref="ISettingRepository"/>.</param>
        public CacheService(ISettingRepository settingRepository)
        {
            SettingRepository = settingRepository;
        }

        #region String

        /// <summary>
        /// Gets the object for this data key
        /// </summary>
        /// <param name="key">The name key for the object</param>
        /// <returns>A string if it exists else null</returns>
        public string GetString(CacheServiceKeys key)
        {
            // Every typed key is stored as "cache." plus the enum's integer value, e.g. key value
            // 7 becomes "cache.7"; renumbering the enum orphans stored values.
            return SettingRepository.GetValueOrDefault(string.Format("cache.{0}", (int)key), null);
        }

        #endregion string

        #region Bool

        /// <summary>
        /// Gets the object for this data key
        /// </summary>
        /// <param name="key">The name key for the object</param>
        /// <returns>A bool if it exists else false</returns>
        public bool GetBoolean(CacheServiceKeys key)
        {
            return SettingRepository.GetValueOrDefault(string.Format("cache.{0}", (int)key), false);
        }

        #endregion

        #region DateTime

        /// <summary>
        /// Gets the DateTime for this data key
        /// </summary>
        /// <param name="key">The name key for the object</param>
        /// <returns>A DateTime if it exists else default(DateTime)</returns>
        public DateTime GetDateTime(CacheServiceKeys key)
        {
            return SettingRepository.GetValueOrDefault(string.Format("cache.{0}", (int)key), default(DateTime));
        }

        #endregion

        #region objects

        /// <summary>
        /// Gets the object for this data key
        /// </summary>
        /// <param name="key">The name key for the object</param>
        /// <returns>The objector null</returns>
        public TObjectType Get<TObjectType>(CacheServiceKeys key) where TObjectType : class, new()
        {
            // A missing entry defaults to an empty string, for which Json.NET returns null, so
            // callers get null instead of an exception; stored text that is not valid JSON for the
            // type still throws.
            return JsonConvert.DeserializeObject<TObjectType>(SettingRepository.GetValueOrDefault(string.Format("cache.{0}", (int)key), string.Empty));
        }

        #endregion objects

        #region Clear

        /// <summary>
        /// Cleans the cached value given the key.
        /// </summary>
        /// <param name="key">The key to use to clean the cached value</param>
        public void Clear(string key)
        {
            // Appends the string as given, so clearing an enum-stored value this way needs its
            // integer as text, e.g. "7", not the enum name.
            SettingRepository.Remove("cache." + key);
        }

        /// <summary>
        /// Cleans the cached value given the CacheServiceKey.
        /// </summary>
        /// <param name="key">The CacheServiceKey to use to clean the cached value</param>
        public void Clear(CacheServiceKeys key)
        {
            SettingRepository.Remove(string.Format("cache.{0}", (int)key));
        }

        #endregion

        #region Set

        /// <summary>
        /// Sets a value in the cache service given the cache service key.
        /// </summary>
        /// <param name="key">The <see cref="CacheServiceKeys"/> to set the object with.</param>
        /// <param name="value">A String object to set</param>
        public void Set(CacheServiceKeys key, string value)
        {
            SettingRepository.AddOrUpdateValue(string.Format("cache.{0}", (int)key), value);
        }

        /// <summary>
        /// Sets a value in the cache service given the cache service key.
        /// </summary>
        /// <param name="key">The <see cref="CacheServiceKeys"/> to set the object with.</param>
        /// <param name="value">A Boolean object to set</param>
        public void Set(CacheServiceKeys key, bool value)
        {
            SettingRepository.AddOrUpdateValue(string.Format("cache.{0}", (int)key), value);
        }

        /// <summary>
        /// Sets a value in the cache service given the cache service key.
        /// </summary>
        /// <param name="key">The <see cref="CacheServiceKeys"/> to set the object with.</param>
        /// <param name="value">A DateTime object to set</param>
        public void Set(CacheServiceKeys key, DateTime value)
        {
            SettingRepository.AddOrUpdateValue(string.Format("cache.{0}", (int)key), value);
        }

        /// <summary>
        /// Sets an object in the cache based on the CacshServiceKeys
        /// </summary>
        /// <typeparam name="TObjectType">The object type that will be set</typeparam>
        /// <param name="key">The CacheServiceKey</param>
        /// <param name="value">The Object that will get cached</param>
        public void Set<TObjectType>(CacheServiceKeys key, TObjectType value) where TObjectType : class, new()
        {
            var json = JsonConvert.SerializeObject(value);
            // Objects are stored as JSON text under the same key scheme as plain strings, so
            // GetString on that key returns the raw JSON.
            SettingRepository.AddOrUpdateValue(string.Format("cache.{0}", (int)key), json);
        }

        #endregion

        #region helpers

        /// <summary>
        /// Gets the setting repository.
        /// </summary>
        /// <value>The setting repository.</value>
        private ISettingRepository SettingRepository { get; }

        #endregion
    }
}
