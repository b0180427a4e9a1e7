/*
 * Exercises two cache wrappers and the registration helper against in-process stores. The
 * in-memory manager is checked for set, get, immediate clears and clears at a given time. The
 * distributed manager is checked for storing JSON that expires on a settable clock. The
 * registration test builds real service providers to see which cache abstractions resolve with and
 * without a connection string. Each test builds its own store, so no entries cross from one test
 * to another.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Internal;
using Microsoft.Extensions.Options;
using Privaro.Cache.Extensions;
using Privaro.Cache.Managers;
using Xunit;

namespace Privaro.Tests;

public class CacheTests
{
    /// <summary>
    /// A settable clock handed to MemoryDistributedCache, so expiry is tested by moving UtcNow
    /// forward instead of waiting.
    /// </summary>
    class Clock : ISystemClock
    {
        public DateTimeOffset UtcNow { get; set; } = DateTimeOffset.UtcNow;
    }

    /// <summary>
    /// A record compares by value, so Assert.Equal on a read-back Item checks that both fields
    /// survived the JSON round trip.
    /// </summary>
    public record Item(string Name, int Count);

    /// <summary>
    /// Each call wraps a fresh MemoryCache, so one test's entries never show up in another.
    /// </summary>
    static CacheManager NewCacheManager() => new(new MemoryCache(new MemoryCacheOptions()));

    [Fact]
    public void CacheManager_sets_gets_and_clears()
    {
        var cache = NewCacheManager();
        cache.Set("a", "1");
        cache.Set("b", "2", DateTimeOffset.UtcNow.AddMinutes(5));
        cache.Set("c", "3");
        Assert.Equal("1", cache.Get<string>("a"));
        Assert.Null(cache.Get<string>("missing"));

        cache.Clear("a");
        Assert.Null(cache.Get<string>("a"));

        // The list clear ignores a key that was never set. The cast on the next line picks the
        // list overload, and the test passes as long as a null list throws nothing.
        cache.Clear(new List<string> { "b", "c", "never-set" });
        Assert.Null(cache.Get<string>("b"));
        Assert.Null(cache.Get<string>("c"));
        cache.Clear((List<string>)null);
    }

    [Fact]
    public void CacheManager_delayed_clear_keeps_the_value_until_the_delay()
    {
        var cache = NewCacheManager();
        cache.Set("kept", "v");
        // A clear time one minute ahead leaves the value readable now. The second half shows that
        // a time already past removes the value at once.
        cache.Clear<string>("kept", DateTimeOffset.UtcNow.AddMinutes(1));
        Assert.Equal("v", cache.Get<string>("kept"));

        cache.Set("gone", "v");
        cache.Clear<string>("gone", DateTimeOffset.UtcNow.AddSeconds(-1));
        Assert.Null(cache.Get<string>("gone"));
    }

    [Fact]
    public async Task CacheDistributedManager_round_trips_json_until_expiry()
    {
        var clock = new Clock();
        var store = new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions { Clock = clock }));
        var cache = new CacheDistributedManager(store);

        // With 2 as the expiry argument, the entry outlives a 1 minute clock step and is gone
        // after a further 2 minutes.
        await cache.SetCacheDataAsync("k", new Item("x", 3), 2);
        Assert.Equal(new Item("x", 3), await cache.GetCachedDataAsync<Item>("k"));
        Assert.Null(await cache.GetCachedDataAsync<Item>("other"));

        clock.UtcNow = clock.UtcNow.AddMinutes(1);
        Assert.NotNull(await cache.GetCachedDataAsync<Item>("k"));
        clock.UtcNow = clock.UtcNow.AddMinutes(2);
        Assert.Null(await cache.GetCachedDataAsync<Item>("k"));

        await cache.SetCacheDataAsync("k", new Item("y", 1), 2);
        // Clear returns nothing awaitable, yet the very next read already finds the key gone.
        cache.Clear("k");
        Assert.Null(await cache.GetCachedDataAsync<Item>("k"));
    }

    [Fact]
    public void AddPrivaroCache_registers_the_memory_cache_and_the_sql_server_store()
    {
        var memoryOnly = new ServiceCollection();
        memoryOnly.AddPrivaroCache();
        using (var provider = memoryOnly.BuildServiceProvider())
        {
            Assert.NotNull(provider.GetService<IMemoryCache>());
            // Without a connection string only the memory cache is registered and no distributed
            // store resolves.
            Assert.Null(provider.GetService<IDistributedCache>());
        }

        var withSql = new ServiceCollection();
        withSql.AddPrivaroCache("Server=127.0.0.1;Database=db", "T_Cache");
        using (var provider = withSql.BuildServiceProvider())
        {
            Assert.NotNull(provider.GetService<IMemoryCache>());
            // The type is checked by name only. The options show that the table name passes
            // through and that the schema comes out as dbo, though no schema was passed.
            Assert.Equal("SqlServerCache", provider.GetRequiredService<IDistributedCache>().GetType().Name);
            var options = provider.GetRequiredService<IOptions<Microsoft.Extensions.Caching.SqlServer.SqlServerCacheOptions>>().Value;
            Assert.Equal(("dbo", "T_Cache"), (options.SchemaName, options.TableName));
        }
    }
}
