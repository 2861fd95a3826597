using System.Security.Cryptography;
using System.Text;

namespace Lorvilio.NightWatch.Commons;

/// <summary>
/// Secrets kept in the JSON config: AES-GCM with a key built into the program, Base64 text (nonce | tag | cipher).
/// Null/empty in → same out; text that cannot be decrypted with this key → null.
/// </summary>
public static class EncryiptionUtils
{
    private const int NonceSize = 12, TagSize = 16;
    private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("Lorvilio.NightWatch.Config.Secrets.v1"));

    public static string EncryptString(string plain)
    {
        if (string.IsNullOrEmpty(plain)) { return plain; }
        var data = Encoding.UTF8.GetBytes(plain);
        var output = new byte[NonceSize + TagSize + data.Length];
        var nonce = output.AsSpan(0, NonceSize);
        RandomNumberGenerator.Fill(nonce);
        using var aes = new AesGcm(Key, TagSize);
        aes.Encrypt(nonce, data, output.AsSpan(NonceSize + TagSize), output.AsSpan(NonceSize, TagSize));
        return Convert.ToBase64String(output);
    }

    public static string DecryptString(string enc)
    {
        if (string.IsNullOrEmpty(enc)) { return enc; }
        try
        {
            var input = Convert.FromBase64String(enc);
            if (input.Length < NonceSize + TagSize) { return null; }
            var plain = new byte[input.Length - NonceSize - TagSize];
            using var aes = new AesGcm(Key, TagSize);
            aes.Decrypt(input.AsSpan(0, NonceSize), input.AsSpan(NonceSize + TagSize), input.AsSpan(NonceSize, TagSize), plain);
            return Encoding.UTF8.GetString(plain);
        }
        catch (Exception e) when (e is FormatException or CryptographicException)
        {
            return null;
        }
    }

    /// <summary>SHA1 of the UTF-8 text as lower-case hex.</summary>
    public static string CalculateSha1Hash(string text)
        => Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(text ?? "")));
}
