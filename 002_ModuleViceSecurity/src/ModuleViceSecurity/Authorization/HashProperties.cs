namespace ViceSecurity.Authorization
{
    /// <summary>
    /// Indicates the hash.
    /// </summary>
    /// <example>
    /// This sample shows how to call the <see cref="HashProperties"/> field.
    /// <code language="cs">
    /// string hashedPassword = "hashedPassword";
    /// string passwordSalt = "passwordSalt";
    /// HashProperties passwordProperties = new HashProperties(hashedPassword, passwordSalt);
    /// </code>
    /// This sample shows how to use <see cref="PasswordHasher.VerifyHashProperties"/> method.
    /// <code language="cs">
    /// string password = "password";
    /// bool result = PasswordHasher.VerifyHashProperties(password, passwordProperties);
    /// </code>
    /// </example>
    public class HashProperties
    {

        /// <summary>
        /// Indicates the hash.
        /// </summary>
        public string Hash { get; }

        /// <summary>
        /// Indicates the salt.
        /// </summary>
        public string Salt { get; }

        /// <summary>
        /// Basic constructor, you create the instance.
        /// </summary>
        /// <param name="hash">The hash.</param>
        /// <param name="salt">The salt.</param>
        public HashProperties(string hash, string salt)
        {
            // Both values are stored without checks. Hash is expected to be the Base64 text from
            // PasswordHasher, and Salt the plain salt text, which verification encodes again as
            // UTF-8.
            Hash = hash;
            // Keep the salt exactly as generated, because any change in its characters changes the
            // salt bytes and verification then fails.
            Salt = salt;
        }
    }
}
