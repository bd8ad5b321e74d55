/*
 * Encrypts with AES-CBC under a 32-byte key that PBKDF2-SHA256 derives from the password and a
 * fresh random salt, using 10,000 iterations. Decrypt splits the same layout back apart, with a
 * 16-byte salt and a 16-byte IV.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Password-based AES (key from PBKDF2). The base64 text holds the salt, the IV and the cipher text.
/// </summary>
public static class StringCipher
{
    private const int saltSize = 16;
    private const int ivSize = 16;
    private const int iterations = 10000;

    public static string Encrypt(string plainText, string password)
    {
        byte[] salt = RandomNumberGenerator.GetBytes(saltSize);
        using (Aes aes = Aes.Create())
        {
            aes.Key = DeriveKey(password, salt);
            // The IV is the random one that Aes.Create generated. With the default PKCS7 padding,
            // a 5-byte text becomes 16 bytes of cipher text, so 48 bytes in all, which is 64
            // base64 characters.
            byte[] cipherText = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);
            return Convert.ToBase64String(salt.Concat(aes.IV).Concat(cipherText).ToArray());
        }
    }

    public static string Decrypt(string cipherText, string password)
    {
        byte[] data = Convert.FromBase64String(cipherText);
        using (Aes aes = Aes.Create())
        {
            aes.Key = DeriveKey(password, data.Take(saltSize).ToArray());
            // A wrong password gives a different key, so the padding check normally fails and this
            // throws CryptographicException.
            byte[] plainText = aes.DecryptCbc(data.Skip(saltSize + ivSize).ToArray(), data.Skip(saltSize).Take(ivSize).ToArray());
            return Encoding.UTF8.GetString(plainText);
        }
    }

    private static byte[] DeriveKey(string password, byte[] salt)
    {
        return Rfc2898DeriveBytes.Pbkdf2(password, salt, iterations, HashAlgorithmName.SHA256, 32);
    }
}
