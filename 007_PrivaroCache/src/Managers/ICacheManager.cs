/*
 * Contract for a typed in-memory cache: get, set with or without an absolute expiration, and
 * removal by key, by key list or by delayed expiry.
 */
using System;
using System.Collections.Generic;

namespace Privaro.Cache.Managers
{
    public interface ICacheManager
    {
        T Get<T>(string key) where T : class;
        void Set<T>(string key, T value, DateTimeOffset absoluteExpiration) where T : class;
        void Set<T>(string key, T value) where T : class;
        void Clear(string key);
        void Clear(List<string> keys);
        void Clear<T>(string key, DateTimeOffset delay) where T : class;

    }
}
