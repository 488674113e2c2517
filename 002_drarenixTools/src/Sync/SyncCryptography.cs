using System.Security.Cryptography;
using System.Text;

namespace drarenix.Tools.Sync;

/// <summary>
/// The cryptography of device sync and encrypted storage: ECDH P-256 for pairing, HKDF for the
/// wrap key, AES-GCM for every payload.
/// </summary>
public static class SyncCryptography
{
    private const int NonceSize = 12;
    private const int TagSize = 16;
    private static readonly byte[] WrapKeyInfo = Encoding.UTF8.GetBytes("drarenix-sync-pairing-wrap-v1");
    private static readonly byte[] SasInfo = Encoding.UTF8.GetBytes("drarenix-sync-pairing-sas-v1");

    /// <summary>A random device id, 32 hex digits.</summary>
    public static string GenerateDeviceId() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

    /// <summary>A random 256-bit AES key shared by the devices of a group.</summary>
    public static byte[] GenerateGroupKey() => RandomNumberGenerator.GetBytes(32);

    public static EphemeralKeyPair GenerateEphemeralKeyPair() => new(ECDiffieHellman.Create(ECCurve.NamedCurves.nistP256));

    /// <summary>
    /// The key both pairing devices derive from their ECDH agreement, bound to the session by
    /// using its token as the HKDF salt.
    /// </summary>
    public static byte[] DeriveWrapKey(ECDiffieHellman ecdh, byte[] peerPublicKey, byte[] sessionTokenBytes)
    {
        using var peer = ECDiffieHellman.Create();
        peer.ImportSubjectPublicKeyInfo(peerPublicKey, out _);
        var shared = ecdh.DeriveRawSecretAgreement(peer.PublicKey);
        return HKDF.DeriveKey(HashAlgorithmName.SHA256, shared, 32, sessionTokenBytes, WrapKeyInfo);
    }

    /// <summary>The six-digit security code both screens show; equal only if both derived the same wrap key.</summary>
    public static string ComputeSas(byte[] wrapKey)
    {
        var digest = HMACSHA256.HashData(wrapKey, SasInfo);
        return (BitConverter.ToUInt32(digest, 0) % 1_000_000).ToString("D6");
    }

    /// <summary>AES-GCM with a random nonce: nonce, ciphertext and tag in one array.</summary>
    public static byte[] Encrypt(byte[] key, byte[] plaintext)
    {
        var output = new byte[NonceSize + plaintext.Length + TagSize];
        var nonce = output.AsSpan(0, NonceSize);
        RandomNumberGenerator.Fill(nonce);
        using var aes = new AesGcm(key, TagSize);
        aes.Encrypt(nonce, plaintext, output.AsSpan(NonceSize, plaintext.Length), output.AsSpan(NonceSize + plaintext.Length));
        return output;
    }

    /// <summary>Reverses <see cref="Encrypt"/>; throws when the key is wrong or the data was altered.</summary>
    public static byte[] Decrypt(byte[] key, byte[] ciphertext)
    {
        if (ciphertext.Length < NonceSize + TagSize)
            throw new CryptographicException("Ciphertext is too short.");
        var plaintext = new byte[ciphertext.Length - NonceSize - TagSize];
        using var aes = new AesGcm(key, TagSize);
        aes.Decrypt(ciphertext.AsSpan(0, NonceSize), ciphertext.AsSpan(NonceSize, plaintext.Length),
            ciphertext.AsSpan(NonceSize + plaintext.Length), plaintext);
        return plaintext;
    }
}

/// <summary>A one-session ECDH key pair; its public key travels as base64 SubjectPublicKeyInfo.</summary>
public sealed class EphemeralKeyPair : IDisposable
{
    internal EphemeralKeyPair(ECDiffieHellman ecdh)
    {
        Ecdh = ecdh;
        PublicKeyBase64 = Convert.ToBase64String(ecdh.ExportSubjectPublicKeyInfo());
    }

    public ECDiffieHellman Ecdh { get; }
    public string PublicKeyBase64 { get; }

    public void Dispose() => Ecdh.Dispose();
}
