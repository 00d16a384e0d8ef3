using System;
using System.Security.Cryptography;
using System.Text;

namespace ViceSecurity.Cryptography
{
    /// <summary>
    /// This sample shows how to use RSA (Asymmetric encryption).
    /// </summary>
    /// <example>
    /// This sample shows how to create an RSA.
    /// <code language="cs">
    /// RSA rsa = new RSA();
    /// </code>
    /// This sample shows how to create an RSA with XML as key.
    /// <code language="cs">
    /// string xml = "YOUR_RSA_KEY_XML";
    /// RSA rsa = new RSA(xml);
    /// </code>
    /// This sample shows how to get the RSA public key.
    /// <code language="cs">
    /// RSA rsa = new RSA();
    /// string publicKey = rsa.GetPublicKey();
    /// </code>
    /// This sample shows how to get the RSA.
    /// <code language="cs">
    /// RSA rsa = new RSA(xml);
    /// rsa.GetSACryptoServiceProvider();
    /// </code>
    /// This sample shows how to encrypt with RSA the data.
    /// <code language="cs">
    /// RSA rsa = new RSA();
    /// string dataToEncrypt = "MySecretDataToEncrypt";
    /// string dataEncrypted = rsa.Encrypt(dataToEncrypt);
    /// </code>
    /// This sample shows how to decrypt with RSA a data.
    /// <code language="cs">
    /// RSA rsa = new RSA();
    /// string dataToDecrypt = "MySecretDataToDecrypt";
    /// string dataDecrypted = rsa.Decrypt(dataToDecrypt);
    /// </code>
    /// This sample shows how to encrypt with RSA byte data.
    /// <code language="cs">
    /// RSA rsa = new RSA();
    /// byte[] dataToEncrypt = new byte[1];
    /// byte[] dataEncrypted = rsa.Encrypt(dataToEncrypt);
    /// </code>
    /// This sample shows how to decrypt with RSA byte data.
    /// <code language="cs">
    /// RSA rsa = new RSA();
    /// byte[] dataToDecrypt = new byte[1];
    /// byte[] dataDecrypted = rsa.Decrypt(dataToDecrypt);
    /// </code>
    /// </example>
    public class RSA
    {
        private UnicodeEncoding ByteConverter = new UnicodeEncoding();
        private RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();

        /// <summary>
        /// Create RSA Object.
        /// </summary>
        public RSA()
        {

        }

        /// <summary>
        /// Create an RSA Object using an xml.
        /// </summary>
        /// <param name="xml">XML represetning the available RSA</param>
        public RSA(string xml)
        {
            // Replaces the generated key pair. The XML must hold the private parameters for
            // Decrypt to work.
            rsa.FromXmlString(xml);
        }

        /// <summary>
        /// Get the RSA public key.
        /// </summary>
        /// <returns>The RSA public key as string.</returns>
        public string GetPublicKey()
        {
            // false leaves out the private parameters, so the result can be shared.
            return rsa.ToXmlString(false);
        }

        /// <summary>
        /// Get RSA instance.
        /// </summary>
        /// <returns>RSA instance</returns>
        public RSACryptoServiceProvider GetSACryptoServiceProvider()
        {
            return rsa;
        }

        /// <summary>
        /// Encrypt with RSA.
        /// </summary>
        /// <param name="DataToEncrypt">String, data in base 64 to encrypt</param>
        /// <returns>String, The encrypted data in base 64</returns>
        public string Encrypt(string DataToEncrypt)
        {
            byte[] TheData = Convert.FromBase64String(DataToEncrypt);

            // The input is Base64 decoded to raw bytes, not text, and is encrypted with OAEP
            // padding. With a 1024-bit key at most 86 bytes fit (128 - 42).
            return Convert.ToBase64String(rsa.Encrypt(TheData, true));
        }

        /// <summary>
        /// Decrypt with RSA.
        /// </summary>
        /// <param name="DataToDecrypt">String, data in base 64 to decrypt</param>
        /// <returns>String, The decrypted data in base 64</returns>
        public string Decrypt(string DataToDecrypt)
        {
            byte[] TheData = Convert.FromBase64String(DataToDecrypt);

            // The decrypted bytes are returned as Base64, so Decrypt(Encrypt(s)) returns the same
            // Base64 string s.
            return Convert.ToBase64String(rsa.Decrypt(TheData, true));
        }

        /// <summary>
        /// Encrypt with RSA.
        /// </summary>
        /// <param name="DataToEncrypt">Array of byte, data to encrypt</param>
        /// <returns>Array of byte, The encrypted data</returns>
        public byte[] Encrypt(byte[] DataToEncrypt)
        {
            // PKCS#1 v1.5 padding, with at most 117 bytes for a 1024-bit key (128 - 11). The
            // byte[] and string overloads use different padding, so their ciphertexts can't be
            // mixed.
            return rsa.Encrypt(DataToEncrypt, false);
        }

        /// <summary>
        /// Decrypt with RSA.
        /// </summary>
        /// <param name="DataToDecrypt">Array of byte, data to decrypt</param>
        /// <returns>Array of byte, The decrypted data</returns>
        public byte[] Decrypt(byte[] DataToDecrypt)
        {
            return rsa.Decrypt(DataToDecrypt, false);
        }
    }
}
