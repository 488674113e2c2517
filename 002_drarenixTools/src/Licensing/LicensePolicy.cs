using System;

namespace drarenix.Tools.Licensing;

internal static class LicensePolicy
{
    internal static CacheDecision EvaluateCache(
        LicenseState? state, DateTime nowUtc, TimeSpan revalidationInterval, TimeSpan clockSkew)
    {
        if (state is null)
            return CacheDecision.NoState;

        // Expiry wins over a recent validation. With a 5-minute skew, a licence expiring at 12:00
        // still passes at 12:04 and is rejected after 12:05.
        if (state.ExpiresAtUtc is { } expiresAt && nowUtc > expiresAt + clockSkew)
            return CacheDecision.ExpiredSubscription;

        // Implausible state file (clock rolled back far beyond the skew tolerance).
        if (nowUtc < state.LastValidatedUtc - clockSkew)
            return CacheDecision.NeedsOnlineCheck;

        // The bound is strict: at exactly the revalidation interval, an online check is required.
        return nowUtc - state.LastValidatedUtc < revalidationInterval
            ? CacheDecision.UseCachedValid
            : CacheDecision.NeedsOnlineCheck;
    }

    // Offline grace while the last successful validation is within the grace window;
    // Expired once the subscription itself is over or the window has closed.
    internal static LicenseCheckState AfterNetworkFailure(
        LicenseState state, DateTime nowUtc, TimeSpan gracePeriod, TimeSpan clockSkew)
    {
        if (state.ExpiresAtUtc is { } expiresAt && nowUtc > expiresAt + clockSkew)
            return LicenseCheckState.Expired;

        // Unlike the revalidation test, this bound is inclusive, so a failure at exactly the grace
        // period still yields OfflineGrace.
        return nowUtc - state.LastValidatedUtc <= gracePeriod
            ? LicenseCheckState.OfflineGrace
            : LicenseCheckState.Expired;
    }
}
