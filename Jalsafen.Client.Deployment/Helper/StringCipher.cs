using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Jalsafen.Client.Deployment.Helper
{
    /// <summary>
    /// Encrypts the arguments that the restart helper hands to the installer.
    /// </summary>
    public static class StringCipher
    {
        private const string PassPhrase = "Jalsafen.Client.Deployment";
        private const int SaltSize = 16;
        private const int Iterations = 1000;

        /// <summary>
        /// AES with a key derived from the pass phrase and a random salt. The result is Base64 of
        /// salt, IV and cipher text, so it holds no quote or white space.
        /// </summary>
        public static string Encrypt(string plainText)
        {
            byte[] salt = new byte[SaltSize];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }

            using (Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(PassPhrase, salt, Iterations))
            using (Aes aes = Aes.Create())
            {
                aes.Key = key.GetBytes(32);
                aes.GenerateIV();
                using (MemoryStream output = new MemoryStream())
                {
                    output.Write(salt, 0, salt.Length);
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] plain = Encoding.UTF8.GetBytes(plainText);
                        crypto.Write(plain, 0, plain.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }
    }
}
