using System.Text.Json;
using Windows.Security.Credentials;

namespace drarenix.Tools.Licensing;

/// <summary>
/// Windows Credential Manager (PasswordVault)-backed license store. The whole
/// <see cref="LicenseState"/> is serialized as JSON and stored as the
/// credential password; resource is the app name, username is a fixed key
/// since only one license exists per machine.
/// </summary>
public sealed class LicenseStore : ILicenseStore
{
    private const string Resource = "norraRia.License";
    /// <summary>
    /// A single fixed username keeps at most one license entry under this resource.
    /// </summary>
    private const string UserName = "license";

    public Task<LicenseState?> LoadAsync()
    {
        var vault = new PasswordVault();
        try
        {
            var credential = vault.Retrieve(Resource, UserName);
            credential.RetrievePassword();
            var state = JsonSerializer.Deserialize<LicenseState>(credential.Password);
            return Task.FromResult(state);
        }
        catch (Exception)
        {
            // No stored credential, or it could not be decoded.
            return Task.FromResult<LicenseState?>(null);
        }
    }

    /// <summary>
    /// The old entry is removed before adding because the vault does not replace an existing
    /// resource/username pair; if Add fails, no license remains stored.
    /// </summary>
    public Task SaveAsync(LicenseState state)
    {
        var vault = new PasswordVault();
        RemoveExisting(vault);

        var json = JsonSerializer.Serialize(state);
        vault.Add(new PasswordCredential(Resource, UserName, json));
        return Task.CompletedTask;
    }

    /// <summary>
    /// Safe to call when no license is stored: the not-found exception is swallowed below.
    /// </summary>
    public Task ClearAsync()
    {
        RemoveExisting(new PasswordVault());
        return Task.CompletedTask;
    }

    private static void RemoveExisting(PasswordVault vault)
    {
        try
        {
            var existing = vault.Retrieve(Resource, UserName);
            vault.Remove(existing);
        }
        catch (Exception)
        {
            // Nothing to remove.
        }
    }
}
