using System.Collections.Generic;
using System.Threading.Tasks;

namespace drarenix.Tools.Sync;

/// <summary>Persists the device-sync group secrets, one per logical group key.
/// Implementations are platform-specific.</summary>
public interface ISyncKeyStore
{
    /// <summary>
    /// One secret per logical group key; storing again under the same key is how replacement
    /// happens.
    /// </summary>
    Task StoreGroupSecretAsync(string logicalGroupKey, SyncGroupSecret secret);
    Task<SyncGroupSecret?> LoadGroupSecretAsync(string logicalGroupKey);
    Task DeleteGroupSecretAsync(string logicalGroupKey);

    /// <summary>Keys that have a locally stored secret.</summary>
    Task<IReadOnlyList<string>> ListKnownGroupIdsAsync();
}
