// Stand-in for the licence server endpoints (/licenses/...): it always refuses. No key is known,
// so nothing can be activated, validated, claimed, issued or recovered here.
using System.Text.Json;

namespace ControlCenterStub;

/// <summary>A licence request as the stand-in received it (path below the API prefix).</summary>
public sealed record LicenseCall(string Path, string LicenseKey, string DeviceId);

public sealed partial class ControlCenter
{
    private readonly List<LicenseCall> _licenseCalls = [];

    /// <summary>The licence requests received, oldest first.</summary>
    public IReadOnlyList<LicenseCall> LicenseCalls { get { lock (_lock) return [.. _licenseCalls]; } }

    partial void MapLicensing(RouteGroupBuilder api)
    {
        Refuse(api, "/licenses/paddle/activate", Error(404, "license_not_found"));
        Refuse(api, "/licenses/paddle/validate", Results.Json(new { valid = false, reason = "license_not_found" }));
        Refuse(api, "/licenses/paddle/deactivate", Error(404, "activation_not_found"));
        Refuse(api, "/licenses/paddle/claim-from-store", Error(404, "no_purchase_found"));
        Refuse(api, "/licenses/paddle/claim-from-store/verify", Error(400, "invalid_code"));
        Refuse(api, "/licenses/generate-key", Error(403, "not_license_manager"));
        Refuse(api, "/licenses/revoke-key", Error(403, "not_license_manager"));
        Refuse(api, "/licenses/self-revoke", Error(404, "license_not_found"));
        Refuse(api, "/licenses/paddle/recover/request", Error(404, "no_licenses"));
        Refuse(api, "/licenses/paddle/recover/confirm", Error(400, "invalid_code"));
    }

    /// <summary>An install token, when sent, must be one issued here; the licence calls alone check it.</summary>
    private void Refuse(RouteGroupBuilder api, string path, IResult answer) =>
        api.MapPost(path, (HttpContext context, JsonElement body) =>
        {
            var token = context.Request.Headers["X-ACC-Install-Token"].ToString();
            lock (_lock)
            {
                if (token.Length > 0 && !_installTokens.Contains(token))
                    return Error(401, "invalid_install_token");
                _licenseCalls.Add(new LicenseCall(path, Str(body, "license_key"), Str(body, "device_id")));
            }
            return answer;
        });
}
