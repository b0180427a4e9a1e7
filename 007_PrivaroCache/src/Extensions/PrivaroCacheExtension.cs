/*
 * Registers caching services. One overload adds only the in-memory cache; the other also adds a
 * distributed cache backed by SQL Server.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Privaro.Cache.Extensions
{
    public static class PrivaroCacheExtension
    {

        public static void AddPrivaroCache(this IServiceCollection services)
        {
            services.AddMemoryCache();


        }

        public static void AddPrivaroCache(
            this IServiceCollection services,
            string connectionstring,
            string tableName = "T_DistributedCache"
            )
        {
            services.AddMemoryCache();
            // Entries are stored in the given table under the dbo schema; the table name defaults
            // to T_DistributedCache.
            services.AddDistributedSqlServerCache(options =>
            {
                options.ConnectionString = connectionstring;
                options.SchemaName = "dbo";
                options.TableName = tableName;

            });
        }

    }
}
