/*
 * Holds the cache lifetimes for cached requests, each of them an alias of the one-hour default.
 */
namespace Client.Services;

public static class ServiceConstants
{
    /// <summary>
    /// This field must stay above the aliases: static initializers run in textual order, so a field
    /// declared before it would copy TimeSpan.Zero.
    /// </summary>
    public static readonly TimeSpan DefaultCacheExpiration = TimeSpan.FromHours(1);

    public static readonly TimeSpan NetworkCurrentCacheExpiration = DefaultCacheExpiration;

    public static readonly TimeSpan GameMaintenanceCacheExpiration = DefaultCacheExpiration;

    public static readonly TimeSpan ContractsCurrentCacheExpiration = DefaultCacheExpiration;

    public static readonly TimeSpan ContractsCurrentccashCacheExpiration = DefaultCacheExpiration;

    public static readonly TimeSpan ContractsNewccashCacheExpiration = DefaultCacheExpiration;

    public static readonly TimeSpan GetAllCrimerInfoStoragesBySeasonNumberCountCacheExpiration = DefaultCacheExpiration;

    public static readonly TimeSpan GetCountOfCrimersCacheExpiration = DefaultCacheExpiration;

}
