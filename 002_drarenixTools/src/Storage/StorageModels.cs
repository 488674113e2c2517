using System.Threading.Tasks;

namespace drarenix.Tools.Storage;

public enum StorageAuthOutcome
{
    Success,
    InvalidCredentials,
    /// <summary>
    /// Like the claim flow, this asks the caller for a verification code rather than failing.
    /// </summary>
    VerificationRequired,
    Failed
}

public interface IStorageCredentialStore
{
    /// <summary>
    /// All state is keyed by ownerId, so each owner is stored, loaded and deleted separately.
    /// </summary>
    Task StoreOwnerStateAsync(string ownerId, StorageOwnerState state);
    Task<StorageOwnerState?> LoadOwnerStateAsync(string ownerId);
    Task DeleteOwnerStateAsync(string ownerId);
}

/// <summary>
/// What is persisted per owner between runs: the KDF parameters and the session token, never a
/// key. Plain settable properties so it round-trips through System.Text.Json default options.
/// </summary>
public sealed class StorageOwnerState
{
    public string OwnerId { get; set; } = "";
    public byte[] KdfSalt { get; set; } = Array.Empty<byte>();
    public int KdfIterations { get; set; }
    public string? StorageToken { get; set; }
    public DateTime? StorageTokenExpiresAt { get; set; }
}

/// <summary>One stored item as listed; SizeBytes is the ciphertext's size.</summary>
public sealed record StorageItemInfo(string DataKey, string ContentType, long SizeBytes, int Version, DateTime UpdatedAt);
