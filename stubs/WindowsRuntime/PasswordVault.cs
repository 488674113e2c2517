// Stand-in for the Windows Runtime credential locker (Windows.Security.Credentials.PasswordVault
// and PasswordCredential): only the members the part 003 stores call. Entries are kept in one JSON
// file under the user's LocalApplicationData, so they survive a restart as in the real vault.
using System.Text.Json;

namespace Windows.Security.Credentials;

public sealed class PasswordCredential
{
    private string? _secret;

    public PasswordCredential() { }

    public PasswordCredential(string resource, string userName, string password)
    {
        Resource = resource;
        UserName = userName;
        Password = password;
    }

    public string Resource { get; set; } = "";
    public string UserName { get; set; } = "";

    /// <summary>Empty on a credential the vault returns until RetrievePassword is called.</summary>
    public string Password { get; set; } = "";

    public void RetrievePassword() => Password = _secret ?? Password;

    internal static PasswordCredential FromVault(Entry e) =>
        new() { Resource = e.Resource, UserName = e.UserName, _secret = e.Password };

    internal sealed record Entry(string Resource, string UserName, string Password);
}

public sealed class PasswordVault
{
    private static readonly object FileLock = new();

    private static string FilePath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
        "WindowsRuntimeStub", "PasswordVault.json");

    public void Add(PasswordCredential credential) => Update(entries =>
    {
        entries.RemoveAll(e => Matches(e, credential.Resource, credential.UserName));
        entries.Add(new PasswordCredential.Entry(credential.Resource, credential.UserName, credential.Password));
    });

    public void Remove(PasswordCredential credential) =>
        Update(entries => entries.RemoveAll(e => Matches(e, credential.Resource, credential.UserName)));

    /// <summary>Throws when no credential matches, as the real vault does.</summary>
    public PasswordCredential Retrieve(string resource, string userName)
    {
        var entry = Read().FirstOrDefault(e => Matches(e, resource, userName))
            ?? throw new Exception("Element not found.");
        return PasswordCredential.FromVault(entry);
    }

    /// <summary>Throws when the resource holds no credential, as the real vault does.</summary>
    public IReadOnlyList<PasswordCredential> FindAllByResource(string resource)
    {
        var found = Read().Where(e => string.Equals(e.Resource, resource, StringComparison.OrdinalIgnoreCase))
            .Select(PasswordCredential.FromVault).ToList();
        return found.Count > 0 ? found : throw new Exception("Element not found.");
    }

    private static bool Matches(PasswordCredential.Entry e, string resource, string userName) =>
        string.Equals(e.Resource, resource, StringComparison.OrdinalIgnoreCase)
        && string.Equals(e.UserName, userName, StringComparison.OrdinalIgnoreCase);

    private static List<PasswordCredential.Entry> Read()
    {
        lock (FileLock)
        {
            return File.Exists(FilePath)
                ? JsonSerializer.Deserialize<List<PasswordCredential.Entry>>(File.ReadAllText(FilePath)) ?? []
                : [];
        }
    }

    private static void Update(Action<List<PasswordCredential.Entry>> change)
    {
        lock (FileLock)
        {
            var entries = Read();
            change(entries);
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(entries));
        }
    }
}
