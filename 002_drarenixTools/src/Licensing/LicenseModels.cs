using System.Threading.Tasks;

namespace drarenix.Tools.Licensing;

/// <summary>
/// The outcome of judging cached license state before deciding whether to go online.
/// </summary>
internal enum CacheDecision
{
    NoState,
    UseCachedValid,
    NeedsOnlineCheck,
    /// <summary>
    /// Kept apart from NeedsOnlineCheck, so an expired subscription is reported as its own case.
    /// </summary>
    ExpiredSubscription
}

public enum LicenseActivationOutcome
{
    Activated,
    InvalidKey,
    NoSlotsAvailable,
    Expired,
    Failed
}

/// <summary>
/// Only AlreadyClaimed and Failed end the claim; VerificationRequired needs another step.
/// </summary>
public enum StoreClaimOutcome
{
    /// <summary>Not an error: the caller must collect a verification code before
    /// the claim can complete.</summary>
    VerificationRequired,
    AlreadyClaimed,
    Failed
}

/// <summary>Result of a license check.</summary>
public enum LicenseCheckState
{
    Unlicensed,
    Valid,
    /// <summary>
    /// A license counted as usable while offline, separate from Valid.
    /// </summary>
    OfflineGrace,
    Expired,
    Revoked
}

public interface ILicenseStore
{
    Task<LicenseState?> LoadAsync();
    Task SaveAsync(LicenseState state);
    Task ClearAsync();
}
