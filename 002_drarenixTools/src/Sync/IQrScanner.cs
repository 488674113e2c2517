using System.Threading;
using System.Threading.Tasks;

namespace drarenix.Tools.Sync;

/// <summary>Scans a QR code and returns its decoded text, or null —
/// platform-specific implementations.</summary>
public interface IQrScanner
{
    /// <summary>
    /// Null means no code was decoded; cancellation goes through the token.
    /// </summary>
    Task<string?> ScanAsync(CancellationToken cancellationToken = default);
}
