/*
 * Keeps one JSON-serialized SyncGroupSecret per logical group key in the Windows PasswordVault,
 * all under one shared resource name, and can list the keys it holds. Every method opens its own
 * vault instance. Storing first removes any existing entry, loading yields null when no entry can
 * be read, and listing yields an empty list on failure.
 */
using System.Text.Json;
using Windows.Security.Credentials;

namespace drarenix.Tools.Sync;

/// <summary>
/// Windows Credential Manager (PasswordVault)-backed secret store. The whole
/// group record JSON is stored as the credential password; resource is the
/// app name, username is the logical group key.
/// </summary>
public sealed class SyncKeyStore : ISyncKeyStore
{
    private const string Resource = "norraRia.Sync";

    public Task StoreGroupSecretAsync(string logicalGroupKey, SyncGroupSecret secret)
    {
        var vault = new PasswordVault();
        // Any earlier entry for this key is removed before Add, so storing acts as an overwrite.
        RemoveExisting(vault, logicalGroupKey);

        var json = JsonSerializer.Serialize(secret);
        vault.Add(new PasswordCredential(Resource, logicalGroupKey, json));
        return Task.CompletedTask;
    }

    public Task<SyncGroupSecret?> LoadGroupSecretAsync(string logicalGroupKey)
    {
        var vault = new PasswordVault();
        try
        {
            var credential = vault.Retrieve(Resource, logicalGroupKey);
            credential.RetrievePassword();
            var secret = JsonSerializer.Deserialize<SyncGroupSecret>(credential.Password);
            return Task.FromResult(secret);
        }
        catch (Exception)
        {
            // A missing entry, a failed read and JSON that will not parse all give the same null
            // result.
            return Task.FromResult<SyncGroupSecret?>(null);
        }
    }

    public Task DeleteGroupSecretAsync(string logicalGroupKey)
    {
        RemoveExisting(new PasswordVault(), logicalGroupKey);
        return Task.CompletedTask;
    }

    public Task<IReadOnlyList<string>> ListKnownGroupIdsAsync()
    {
        var vault = new PasswordVault();
        try
        {
            var credentials = vault.FindAllByResource(Resource);
            // Each stored username is a logical group key, so these are the keys saved by
            // StoreGroupSecretAsync.
            IReadOnlyList<string> ids = credentials.Select(c => c.UserName).ToList();
            return Task.FromResult(ids);
        }
        catch (Exception)
        {
            // An empty list stands in whenever the resource lookup throws, including when nothing
            // is stored.
            return Task.FromResult<IReadOnlyList<string>>([]);
        }
    }

    private static void RemoveExisting(PasswordVault vault, string logicalGroupKey)
    {
        try
        {
            var existing = vault.Retrieve(Resource, logicalGroupKey);
            vault.Remove(existing);
        }
        catch (Exception)
        {
            // Nothing to remove.
        }
    }
}
