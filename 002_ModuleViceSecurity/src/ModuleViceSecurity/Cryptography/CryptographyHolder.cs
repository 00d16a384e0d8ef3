namespace ViceSecurity.Cryptography
{
    /// <summary>
    /// Class reprensenting an RSA and AKS holder, use getter to get the specific one.
    /// </summary>
    /// <example>
    /// This sample shows how to create a CryptographyHolder.
    /// <code language="cs">
    /// private CryptographyHolder cryptographyHolder;
    /// cryptographyHolder = new CryptographyHolder();
    /// </code>
    /// This sample shows how to get the CryptographyHolde instance.
    /// <code language="cs">
    /// CryptographyHolder.GetCryptographyHolder();
    /// </code>
    /// This sample shows how to get the RSA instance.
    /// <code language="cs">
    /// CryptographyHolder.GetCryptographyHolder().GetRSA();
    /// </code>
    /// This sample shows how to get the AES istance.
    /// <code language="cs">
    /// CryptographyHolder.GetCryptographyHolder().GetAES();
    /// </code>
    /// </example>
    public class CryptographyHolder
    {
        /// <summary>
        /// The shared instance returned by GetCryptographyHolder.
        /// </summary>
        private static CryptographyHolder cryptographyHolder = null;

        private RSA rsa;
        private AES aes;

        /// <summary>
        /// Create CryptographyHolder Object with RSA and AES (Default constructor) instances.
        /// </summary>
        public CryptographyHolder()
        {
            // Every holder gets a new RSA key pair and AES key that are not stored anywhere.
            // Ciphertext from one holder cannot be decrypted by another.
            rsa = new RSA();
            aes = new AES();
        }

        /// <summary>
        /// Get the CryptographyHolder instance, create it if not exist.
        /// </summary>
        /// <returns>The CryptographyHolder instance.</returns>
        public static CryptographyHolder GetCryptographyHolder()
        {
            // Created lazily on first call. The public constructor can still make other holders
            // with different keys.
            if (cryptographyHolder == null)
            {
                cryptographyHolder = new CryptographyHolder();
            }
            return cryptographyHolder;
        }

        /// <summary>
        /// Get the RSA instance.
        /// </summary>
        /// <returns>The RSA instance.</returns>
        public RSA GetRSA()
        {
            return rsa;
        }

        /// <summary>
        /// Get the AES instance.
        /// </summary>
        /// <returns>The AES instance.</returns>
        public AES GetAES()
        {
            return aes;
        }
    }
}
