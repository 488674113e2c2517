// Stand-in for the Windows Runtime API Windows.ApplicationModel.Package: only the members that
// AppControlCenterService calls. A process here never has package identity, so Current throws,
// as it does in any unpackaged process; the caller then falls back to the assembly version.
namespace Windows.ApplicationModel;

public sealed class Package
{
    private Package() { }

    public static Package Current =>
        throw new InvalidOperationException("The process has no package identity.");

    public PackageId Id { get; } = new();
}

public sealed class PackageId
{
    public PackageVersion Version { get; init; }
}

public struct PackageVersion
{
    public ushort Major;
    public ushort Minor;
    public ushort Build;
    public ushort Revision;
}
