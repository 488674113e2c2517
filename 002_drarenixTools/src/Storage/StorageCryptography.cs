using System.Security.Cryptography;
using System.Text;

namespace drarenix.Tools.Storage;

/// <summary>
/// Passphrase key derivation for encrypted storage: PBKDF2-SHA-256 gives a master secret, from
/// which HKDF expands an encryption key and a separate auth key. Only the auth key is sent to the
/// server, and the encryption key cannot be computed from it.
/// </summary>
public static class StorageCryptography
{
    private const int SaltSize = 16;
    private const int KeySize = 32;
    private static readonly byte[] EncryptionKeyInfo = Encoding.UTF8.GetBytes("drarenix-storage-encryption-v1");
    private static readonly byte[] AuthKeyInfo = Encoding.UTF8.GetBytes("drarenix-storage-auth-v1");

    public static byte[] GenerateSalt() => RandomNumberGenerator.GetBytes(SaltSize);

    public static (byte[] encryptionKey, byte[] authKey) DeriveKeys(string passphrase, byte[] salt, int iterations)
    {
        var master = Rfc2898DeriveBytes.Pbkdf2(passphrase, salt, iterations, HashAlgorithmName.SHA256, KeySize);
        try
        {
            var encryptionKey = HKDF.Expand(HashAlgorithmName.SHA256, master, KeySize, EncryptionKeyInfo);
            var authKey = HKDF.Expand(HashAlgorithmName.SHA256, master, KeySize, AuthKeyInfo);
            return (encryptionKey, authKey);
        }
        finally
        {
            CryptographicOperations.ZeroMemory(master);
        }
    }
}
