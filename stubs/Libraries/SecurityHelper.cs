// Replacement for the server library's password hashing helper.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Microsoft.WindowsAzure.Server.Common
{
    public static class SecurityHelper
    {
        /// <summary>A random salt of saltLength bytes, SHA-256 over salt and password, Base64 of salt and hash.</summary>
        public static string ComputeHash(string password, int saltLength)
        {
            byte[] salt = new byte[saltLength];
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(salt);
            }
            using (var sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(salt.Concat(Encoding.UTF8.GetBytes(password)).ToArray());
                return Convert.ToBase64String(salt.Concat(hash).ToArray());
            }
        }
    }
}
