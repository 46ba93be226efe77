using System.Security.Cryptography;
using System.Text;
using EvdeTo.Helpers.Extensions;

namespace EvdeTo.Helpers;

/// <summary>
/// Protects a stored text (the saved password) with AES under the app's own key. Each encryption
/// draws a new IV, stored in front of the cipher text; the whole is Base64.
/// </summary>
public static class Crypto
{
    private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("EvdeTo.Settings.Password.Key"));

    /// <summary>
    /// Null or empty text gives an empty string.
    /// </summary>
    public static string EncryptString(string text)
    {
        try
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            using var aes = Aes.Create();
            aes.Key = Key;
            var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
            return Convert.ToBase64String([.. aes.IV, .. cipher]);
        }
        catch (Exception ex)
        {
            ex.LogException();
            return string.Empty;
        }
    }

    /// <summary>
    /// Empty or unreadable text gives an empty string, so the user is simply signed out.
    /// </summary>
    public static string DecryptString(string cipherText)
    {
        try
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return string.Empty;
            }

            var data = Convert.FromBase64String(cipherText);
            using var aes = Aes.Create();
            aes.Key = Key;
            var ivLength = aes.BlockSize / 8;
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(ivLength), data.AsSpan(0, ivLength)));
        }
        catch (Exception ex)
        {
            ex.LogException();
            return string.Empty;
        }
    }
}
