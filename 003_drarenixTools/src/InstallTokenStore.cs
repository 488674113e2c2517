/*
 * Keeps a single token in the Windows PasswordVault under a fixed resource and user name. Loading
 * returns null when the entry is missing, empty or fails to read, saving replaces any existing
 * entry, and clearing removes it; all calls finish synchronously.
 */
using System;

using Windows.Security.Credentials;

namespace drarenix.Tools;

/// <summary>
/// Persists the install token in the Windows Credential Locker via PasswordVault.
/// </summary>
public sealed class InstallTokenStore : IInstallTokenStore
{
    private const string Resource = "norraRia.InstallToken";
    private const string UserName = "install";

    public System.Threading.Tasks.Task<string?> LoadAsync()
    {
        var vault = new PasswordVault();
        try
        {
            var credential = vault.Retrieve(Resource, UserName);
            // Retrieve does not fill Password, so it must be read explicitly before use.
            credential.RetrievePassword();
            return System.Threading.Tasks.Task.FromResult<string?>(
                string.IsNullOrEmpty(credential.Password) ? null : credential.Password);
        }
        catch (Exception _)
        {
            return System.Threading.Tasks.Task.FromResult<string?>(null);
        }
    }

    public System.Threading.Tasks.Task SaveAsync(string token)
    {
        var vault = new PasswordVault();
        // Removing first keeps one credential for this resource and user pair.
        RemoveExisting(vault);

        vault.Add(new PasswordCredential(Resource, UserName, token));
        return System.Threading.Tasks.Task.CompletedTask;
    }

    public System.Threading.Tasks.Task ClearAsync()
    {
        var vault = new PasswordVault();
        RemoveExisting(vault);

        return System.Threading.Tasks.Task.CompletedTask;
    }

    private static void RemoveExisting(PasswordVault vault)
    {
        try
        {
            // Retrieve throws when nothing is stored, which the catch treats as nothing to remove.
            vault.Remove(vault.Retrieve(Resource, UserName));
        }
        catch (Exception _)
        {
            // Not present, nothing to remove.
        }
    }
}
