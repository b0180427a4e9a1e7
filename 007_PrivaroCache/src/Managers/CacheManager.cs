/*
 * Wraps the in-memory cache with typed get, set and removal helpers; the delayed Clear<T>
 * postpones removal by combining Get and Set instead of removing the entry at once.
 */
using Microsoft.Extensions.Caching.Memory;

using System;
using System.Collections.Generic;

namespace Privaro.Cache.Managers
{
    /// <summary>
    /// Gestion du CACHE
    /// </summary>
    public class CacheManager : ICacheManager
    {

        private readonly IMemoryCache cache;
        public CacheManager(IMemoryCache cache)
        {
            this.cache = cache;
        }

        public T Get<T>(string key) where T : class
        {
            T value;
            // On a miss the out value stays at its default, so callers get null.
            cache.TryGetValue(key, out value);
            return value;
        }

        public void Set<T>(string key, T value, DateTimeOffset absoluteExpiration) where T : class
        {
            cache.Set(key, value, absoluteExpiration);
        }

        public void Set<T>(string key, T value) where T : class
        {
            cache.Set(key, value);

        }
        /// <summary>
        /// Writes the current entry back with a new absolute expiration, so it disappears at the
        /// delay; a missing key stores null until then.
        /// </summary>
        public void Clear<T>(string key, DateTimeOffset delay) where T : class
        {
            T entry = Get<T>(key);
            Set(key, entry, delay);
        }
        public void Clear(string key)
        {
            cache.Remove(key);

        }
        public void Clear(List<string> keys)
        {

            // A null list does nothing, and any key whose removal throws is skipped so the
            // remaining keys are still removed.
            keys?.ForEach((key) =>
            {
                try
                {
                    Clear(key);
                }
                catch
                {
                }
            });

        }

    }
}
