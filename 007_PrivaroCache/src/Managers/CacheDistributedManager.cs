/*
 * Stores objects in the registered distributed cache as UTF-8 JSON bytes. Writing serializes and
 * then encodes; reading decodes and then deserializes to the requested class type.
 */
using Microsoft.Extensions.Caching.Distributed;

using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Privaro.Cache.Managers
{    public class CacheDistributedManager : ICacheDistributedManager
    {
        private readonly IDistributedCache distributedCache;

        public CacheDistributedManager(IDistributedCache distributedCache)
        {
            this.distributedCache = distributedCache;
        }
        public async Task SetCacheDataAsync<T>(string key, T value, int duration) where T : class
        {
            // The duration is counted in minutes, because the TimeSpan is built from hours,
            // minutes and seconds: a duration of 30 gives new TimeSpan(0, 30, 0), so the entry
            // expires 30 minutes after it is written.
            var distributedCacheEntryOptions = new DistributedCacheEntryOptions().SetAbsoluteExpiration(new TimeSpan(0, duration, 0));

            var jsonObject = JsonSerializer.Serialize(value);
            byte[] encodedValue = Encoding.UTF8.GetBytes(jsonObject);

            await distributedCache.SetAsync(key, encodedValue, distributedCacheEntryOptions);
        }
        public async Task<T> GetCachedDataAsync<T>(string key) where T : class
        {
            var value = await distributedCache.GetAsync(key);

            // A missing or expired key gives null instead of reaching the deserializer.
            if (value == null)
            {
                return null;
            }
            return JsonSerializer.Deserialize<T>(Encoding.UTF8.GetString(value));
        }
        public void Clear(string key)
        {
            distributedCache.Remove(key);
        }

    }
}
