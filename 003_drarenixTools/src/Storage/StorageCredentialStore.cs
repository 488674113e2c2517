using System.Text.Json;
using Windows.Security.Credentials;

namespace drarenix.Tools.Storage;

/// <summary>
/// Windows Credential Manager (PasswordVault)-backed store for a storage
/// owner's OAuth state and client credentials. The whole owner-state JSON
/// blob is stored as the credential password; resource is the app name,
/// username is the owner id. Mirrors <see cref="Sync.SyncKeyStore"/>.
/// </summary>
public sealed class StorageCredentialStore : IStorageCredentialStore
{
    private const string Resource = "norraRia.Storage";

    public Task StoreOwnerStateAsync(string ownerId, StorageOwnerState state)
    {
        // Remove-then-add is required because the vault rejects a second credential with the same
        // resource and owner id; the record is briefly absent between the two calls.
        var vault = new PasswordVault();
        RemoveExisting(vault, ownerId);

        var json = JsonSerializer.Serialize(state);
        vault.Add(new PasswordCredential(Resource, ownerId, json));
        return Task.CompletedTask;
    }

    /// <summary>
    /// Null means either no saved state for this owner or JSON that no longer deserializes into
    /// StorageOwnerState.
    /// </summary>
    public Task<StorageOwnerState?> LoadOwnerStateAsync(string ownerId)
    {
        var vault = new PasswordVault();
        try
        {
            var credential = vault.Retrieve(Resource, ownerId);
            // Password stays unset until RetrievePassword is called on the retrieved credential.
            credential.RetrievePassword();
            var state = JsonSerializer.Deserialize<StorageOwnerState>(credential.Password);
            return Task.FromResult(state);
        }
        catch (Exception)
        {
            return Task.FromResult<StorageOwnerState?>(null);
        }
    }

    public Task DeleteOwnerStateAsync(string ownerId)
    {
        RemoveExisting(new PasswordVault(), ownerId);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Swallows the not-found exception from Retrieve so deleting an unknown owner does nothing.
    /// </summary>
    private static void RemoveExisting(PasswordVault vault, string ownerId)
    {
        try
        {
            var existing = vault.Retrieve(Resource, ownerId);
            vault.Remove(existing);
        }
        catch (Exception)
        {
            // Nothing to remove.
        }
    }
}
