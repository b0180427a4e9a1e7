/*
 * Contract for storing typed objects in a distributed cache for a duration, reading them back, and
 * removing them.
 */
using System.Threading.Tasks;

namespace Privaro.Cache.Managers
{
    public interface ICacheDistributedManager
    {
        Task SetCacheDataAsync<T>(string key, T value, int duration) where T : class;
        Task<T> GetCachedDataAsync<T>(string key) where T : class;
        void Clear(string key);
    }
}
