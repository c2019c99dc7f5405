/*
 * Declares a cache keyed by CacheServiceKeys with typed get and set pairs for string, bool,
 * DateTime and objects. The generic pair needs reference types with a parameterless constructor;
 * Clear also accepts a raw string key.
 */
using System;
using Zenvaria.DataStructures.Enums;

namespace Zenvaria.Interfaces.Services
{
    public interface ICacheService
    {
        string GetString(CacheServiceKeys key);
        bool GetBoolean(CacheServiceKeys key);
        DateTime GetDateTime(CacheServiceKeys key);
        TObjectType Get<TObjectType>(CacheServiceKeys key) where TObjectType : class, new();

        void Clear(string key);
        void Clear(CacheServiceKeys key);

        void Set(CacheServiceKeys key, string value);
        void Set(CacheServiceKeys key, bool value);
        void Set(CacheServiceKeys key, DateTime value);
        void Set<TObjectType>(CacheServiceKeys key, TObjectType value) where TObjectType : class, new();

    }
}
