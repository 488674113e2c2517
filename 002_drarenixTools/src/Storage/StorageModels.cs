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
