using System.Runtime.CompilerServices;

// The services under test are static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace drarenix.Tests;

internal static class TestSetup
{
    /// <summary>Keeps the credential-vault stand-in's file of this run apart from the user's own.</summary>
    [ModuleInitializer]
    internal static void UseOwnDataFolder() =>
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "drarenix-tests", Guid.NewGuid().ToString()));
}
