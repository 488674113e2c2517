using System.Text.Json;
using Windows.Security.Credentials;

namespace drarenix.Tools.Consumables;

/// <summary>
/// Windows Credential Manager (PasswordVault)-backed consumable wallet
/// store. The whole <see cref="ConsumableState"/> is serialized as JSON and
/// stored as the credential password; resource is the app name, username is
/// a fixed key since only one wallet exists per machine. Mirrors
/// <see cref="Licensing.LicenseStore"/> exactly.
/// </summary>
public sealed class ConsumableStore : IConsumableStore
{
    private const string Resource = "norraRia.Consumables";
    /// <summary>
    /// A single fixed username keeps at most one wallet entry under this resource.
    /// </summary>
    private const string UserName = "wallet";

    /// <summary>
    /// Null covers both a missing wallet and stored JSON that fails to deserialize, so a corrupt
    /// entry reads the same as none.
    /// </summary>
    public Task<ConsumableState?> LoadAsync()
    {
        var vault = new PasswordVault();
        try
        {
            var credential = vault.Retrieve(Resource, UserName);
            credential.RetrievePassword();
            var state = JsonSerializer.Deserialize<ConsumableState>(credential.Password);
            return Task.FromResult(state);
        }
        catch (Exception)
        {
            // No stored credential, or it could not be decoded.
            return Task.FromResult<ConsumableState?>(null);
        }
    }

    /// <summary>
    /// Remove-then-add is needed since the vault will not overwrite an existing entry; a failure in
    /// between leaves no balance saved at all.
    /// </summary>
    public Task SaveAsync(ConsumableState state)
    {
        var vault = new PasswordVault();
        RemoveExisting(vault);

        var json = JsonSerializer.Serialize(state);
        vault.Add(new PasswordCredential(Resource, UserName, json));
        return Task.CompletedTask;
    }

    /// <summary>
    /// Clearing when nothing is stored is a no-op because RemoveExisting swallows the not-found
    /// exception.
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
