/*
 * Declares the shapes of license server results: a store claim outcome with an optional key, a
 * license snapshot, and an HTTP exception that also carries an optional error code.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;

namespace drarenix.Tools.Licensing;

public sealed record StoreClaimResult(StoreClaimOutcome Outcome, string? LicenseKey);

public sealed record LicenseInfo(
    string LicenseType,
    DateTime? ExpiresAtUtc,
    string Status,
    IReadOnlyList<string> AddonIds,
    int SlotsTotal,
    int SlotsUsed,
    DateTime LastValidatedUtc);

public sealed class LicenseApiException : HttpRequestException
{
    public string? ErrorCode { get; }

    /// <summary>
    /// The status code goes to the base HttpRequestException, so callers can read StatusCode
    /// alongside ErrorCode.
    /// </summary>
    public LicenseApiException(HttpStatusCode statusCode, string? errorCode, string message)
        : base(message, null, statusCode)
    {
        ErrorCode = errorCode;
    }
}
