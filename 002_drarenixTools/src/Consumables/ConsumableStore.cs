using System.Threading.Tasks;

namespace drarenix.Tools.Consumables;

/// <summary>
/// Returned instead of exceptions for server-side outcomes; configuration and store errors still
/// throw from SpendAsync.
/// </summary>
public enum ConsumableSpendOutcome
{
    /// <summary>Spend accepted — ConsumableService.GetCachedBalanceAsync now
    /// reflects the new value.</summary>
    Spent,

    /// <summary>The balance couldn't cover `amount`. Cached balance reflects the
    /// server's view.</summary>
    InsufficientBalance,

    /// <summary>The account key no longer matches anything on the server.</summary>
    UnknownType,

    /// <summary>Network failure, timeout, or another server error.</summary>
    Failed
}

/// <summary>Per-app abstraction over the small local file holding the account
/// key + cached balances.</summary>
public interface IConsumableStore
{
    /// <summary>
    /// Null means no stored state, which callers treat as not activated.
    /// </summary>
    Task<ConsumableState?> LoadAsync();
    Task SaveAsync(ConsumableState state);
    Task ClearAsync();
}
