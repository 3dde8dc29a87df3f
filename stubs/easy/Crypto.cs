// Stand-in for easy.Crypto, the game's string encryption helper (origin unknown): real symmetric
// encryption of a text under a key string. Self-contained (System.Security.Cryptography only) so the
// server stand-in can link this same file to decrypt the payloads.
//
// Format of the cipher bytes: version (1 byte, 1) | salt (16) | IV (16) | AES-256-CBC cipher text
// (PKCS7) | HMAC-SHA256 tag (32) over everything before it. The AES and HMAC keys (32 bytes each)
// come from PBKDF2-HMAC-SHA256 of the key string's UTF-8 bytes with the random salt, 10 000
// iterations. Salt and IV are random for each encryption.
using System;
using System.Security.Cryptography;
using System.Text;

namespace easy
{
    public static class Crypto
    {
        private const byte FormatVersion = 1;
        private const int SaltSize = 16;
        private const int IvSize = 16;
        private const int TagSize = 32;
        private const int KeySize = 32;
        private const int Iterations = 10000;

        /// <summary>Encrypts the UTF-8 bytes of plainText under key (a null key counts as "").</summary>
        public static byte[] encrypt(string plainText, string key)
        {
            if (plainText == null)
            {
                throw new ArgumentNullException("plainText");
            }
            byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
            byte[] iv = RandomNumberGenerator.GetBytes(IvSize);
            byte[] aesKey;
            byte[] macKey;
            DeriveKeys(key, salt, out aesKey, out macKey);

            byte[] cipherText;
            using (Aes aes = Aes.Create())
            {
                aes.Key = aesKey;
                cipherText = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), iv, PaddingMode.PKCS7);
            }

            int bodyLength = 1 + SaltSize + IvSize + cipherText.Length;
            byte[] result = new byte[bodyLength + TagSize];
            result[0] = FormatVersion;
            Buffer.BlockCopy(salt, 0, result, 1, SaltSize);
            Buffer.BlockCopy(iv, 0, result, 1 + SaltSize, IvSize);
            Buffer.BlockCopy(cipherText, 0, result, 1 + SaltSize + IvSize, cipherText.Length);
            byte[] tag = HMACSHA256.HashData(macKey, new ReadOnlySpan<byte>(result, 0, bodyLength));
            Buffer.BlockCopy(tag, 0, result, bodyLength, TagSize);
            return result;
        }

        /// <summary>
        /// Decrypts what encrypt produced under the same key. Returns null, without throwing, when the
        /// key is wrong or the bytes are null, truncated or altered (the tag does not match).
        /// </summary>
        public static string decrypt(byte[] cipher, string key)
        {
            int minLength = 1 + SaltSize + IvSize + 16 + TagSize;
            if (cipher == null || cipher.Length < minLength || cipher[0] != FormatVersion)
            {
                return null;
            }
            int bodyLength = cipher.Length - TagSize;
            int cipherTextLength = bodyLength - 1 - SaltSize - IvSize;
            if (cipherTextLength % 16 != 0)
            {
                return null;
            }
            byte[] salt = new byte[SaltSize];
            byte[] iv = new byte[IvSize];
            Buffer.BlockCopy(cipher, 1, salt, 0, SaltSize);
            Buffer.BlockCopy(cipher, 1 + SaltSize, iv, 0, IvSize);
            byte[] aesKey;
            byte[] macKey;
            DeriveKeys(key, salt, out aesKey, out macKey);

            byte[] expectedTag = HMACSHA256.HashData(macKey, new ReadOnlySpan<byte>(cipher, 0, bodyLength));
            if (!CryptographicOperations.FixedTimeEquals(expectedTag, new ReadOnlySpan<byte>(cipher, bodyLength, TagSize)))
            {
                return null;
            }
            try
            {
                using (Aes aes = Aes.Create())
                {
                    aes.Key = aesKey;
                    byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(cipher, 1 + SaltSize + IvSize, cipherTextLength), iv, PaddingMode.PKCS7);
                    return new UTF8Encoding(false, true).GetString(plain);
                }
            }
            catch (CryptographicException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                // Invalid UTF-8 (cannot happen for bytes that encrypt produced).
                return null;
            }
        }

        private static void DeriveKeys(string key, byte[] salt, out byte[] aesKey, out byte[] macKey)
        {
            byte[] password = Encoding.UTF8.GetBytes(key ?? "");
            byte[] material = Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, 2 * KeySize);
            aesKey = new byte[KeySize];
            macKey = new byte[KeySize];
            Buffer.BlockCopy(material, 0, aesKey, 0, KeySize);
            Buffer.BlockCopy(material, KeySize, macKey, 0, KeySize);
        }
    }
}
