using System;

namespace Zenvaria.Interfaces.Services
{
    /// <summary>
    /// Cache keyed by string for text, dates and objects.
    /// </summary>
    public interface ICacheService
    {
        string GetString(string key);
        DateTime GetDateTime(string key);
        /// <summary>
        /// Reads an object of the given type stored under the key.
        /// </summary>
        TObjectType GetString<TObjectType>(string key) where TObjectType : class, new();

        void Clear(string key);

        void Set(string key, string obj);
        void Set(string key, DateTime obj);
        void Set<TObjectType>(string key, TObjectType obj) where TObjectType : class, new();

    }
}
