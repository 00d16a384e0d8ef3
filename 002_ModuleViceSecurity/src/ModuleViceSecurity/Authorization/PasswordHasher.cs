using System;
using System.Security.Cryptography;
using System.Text;

namespace ViceSecurity.Authorization
{
    /// <summary>
    /// Hashes the password, doesn't use when trying the database (Please use query).
    /// </summary>
    /// <example>
    /// This sample shows how to create a hash.
    /// <code language="cs">
    /// string password = "password";
    /// HashProperties passwordProperties = PasswordHasher.CreateHashProperties(password);
    /// </code>
    /// This sample shows how to use <see cref="PasswordHasher.VerifyHashProperties"/> field.
    /// <code language="cs">
    /// string password = "password";
    /// bool result = PasswordHasher.VerifyHashProperties(password, passwordProperties);
    /// </code>
    /// This sample shows how to generate a random token.
    /// <code language="cs">
    /// string token = PasswordHasher.GetRandomToken();
    /// </code>
    /// This sample shows how to generate a random token with minLength and maxLength.
    /// <code language="cs">
    /// string token = PasswordHasher.GetRandomToken(3, 4);
    /// </code>
    /// This sample shows how to generate a random salt.
    /// <code language="cs">
    /// string token = PasswordHasher.GetRandomSalt();
    /// </code>
    /// This sample shows how to generate a random salt with minLength and maxLength.
    /// <code language="cs">
    /// string token = PasswordHasher.GetRandomSalt(3, 4);
    /// </code>
    /// </example>
    public class PasswordHasher
    {
        /// <summary>
        /// Every member is static, so instances are blocked.
        /// </summary>
        private PasswordHasher() { }

        /// <summary>
        /// Number of PBKDF2 iterations used to hash the password.
        /// </summary>
        private const int HashIterations = 100000;

        /// <summary>
        /// Size in bytes of the computed hash.
        /// </summary>
        private const int HashSize = 32;

        /// <summary>
        /// Create a password hashed.
        /// </summary>
        /// <param name="password">Password to hash.</param>
        /// <returns>The properties hashed as HashProperties type.</returns>
        public static HashProperties CreateHashProperties(string password)
        {
            /*
             * Create a hashed password using PBKDF2
             */
            return ComputeHash(password);
        }

        /// <summary>
        /// Verify if the password is equal to the password given.
        /// </summary>
        /// <param name="password">Plain password.</param>
        /// <param name="hashProperties">Crypted password.</param>
        /// <returns>True /False if it matches.</returns>
        public static bool VerifyHashProperties(string password, HashProperties hashProperties)
        {
            return VerifyHash(password, hashProperties);
        }

        /// <summary>
        /// Create a password hashed using PBKDF2.
        /// </summary>
        /// <param name="password">Password to hash.</param>
        /// <returns>The password properties hashed.</returns>
        private static HashProperties ComputeHash(string password)
        {
            // The salt is stored as text and turned into bytes with UTF-8 on both hashing and
            // verification, so both paths get the same bytes.
            string salt = GetRandomSalt(20, 25);
            byte[] pwBytes = Encoding.UTF8.GetBytes(password);
            byte[] saltBytes = Encoding.UTF8.GetBytes(salt);
            byte[] computedHash = DeriveHash(pwBytes, saltBytes);
            // 32 derived bytes become a 44-character Base64 string.
            return new HashProperties(Convert.ToBase64String(computedHash), salt);
        }

        /// <summary>
        /// Verify if the password hashed is equal to the password given.
        /// </summary>
        /// <param name="password">Plai password.</param>
        /// <param name="hashProperties">Password hashed with PBKDF2.</param>
        /// <returns>True / False if it matches.</returns>
        private static bool VerifyHash(string password, HashProperties hashProperties)
        {
            // A null password throws ArgumentNullException from GetBytes.
            byte[] pwBytes = Encoding.UTF8.GetBytes(password);
            byte[] saltBytes = Encoding.UTF8.GetBytes(hashProperties.Salt);
            byte[] computedHash = DeriveHash(pwBytes, saltBytes);
            // The stored hash only matches if the iteration count, hash size and SHA-256 are the
            // same as when it was created. Changing any of them makes every existing hash fail.
            return Convert.ToBase64String(computedHash) == hashProperties.Hash;
        }

        /// <summary>
        /// Derive the hash of a password with its salt.
        /// </summary>
        /// <param name="pwBytes">Password bytes.</param>
        /// <param name="saltBytes">Salt bytes.</param>
        /// <returns>The derived hash.</returns>
        private static byte[] DeriveHash(byte[] pwBytes, byte[] saltBytes)
        {
            // PBKDF2 with HMAC-SHA256 at 100000 iterations. Raising the count slows every hash and
            // verification.
            using (var pbkdf2 = new Rfc2898DeriveBytes(pwBytes, saltBytes, HashIterations, HashAlgorithmName.SHA256))
            {
                return pbkdf2.GetBytes(HashSize);
            }
        }

        /// <summary>
        /// Generate a random token.
        /// </summary>
        /// <param name="minLength">Minimum length of the token to generate.</param>
        /// <param name="maxLength">Maximum length of the token to generate.</param>
        public static string GetRandomToken(int minLength = 40, int maxLength = 45)
        {
            // Uses the salt alphabet and rules, with lengths from 40 to 44 by default.
            return GetRandomSalt(minLength, maxLength);
        }

        /// <summary>
        /// Generate a random salt.
        /// </summary>
        /// <param name="minLength">Minimum length of the salt to generate.</param>
        /// <param name="maxLength">Maximum length of the salt to generate.</param>
        public static string GetRandomSalt(int minLength = 20, int maxLength = 25)
        {
            var chars =
                "1234567890" +
                "qwertyuiopasdfghjklzxcvbnm" +
                "QWERTYUIOPASDFGHJKLZXCVBNM";
            // GetInt32's upper bound is exclusive, so the length runs from minLength to maxLength
            // - 1 (defaults give 20 to 24). When minLength >= maxLength the length is exactly
            // minLength, so GetRandomSalt(3, 4) always gives 3 characters.
            var length = minLength < maxLength ? RandomNumberGenerator.GetInt32(minLength, maxLength) : minLength;
            var stringBuilder = new StringBuilder(length);
            for (var i = 0; i < length; i++)
            {
                // Each character is picked uniformly from the 62 letters and digits with a
                // cryptographic generator.
                stringBuilder.Append(chars[RandomNumberGenerator.GetInt32(chars.Length)]);
            }
            return stringBuilder.ToString();
        }
    }
}
