using System;
using System.IO;
using System.Security.Cryptography;

namespace ViceSecurity.Cryptography
{
    /// <summary>
    /// This sample shows how to use AES (Symmetric encryption).
    /// </summary>
    /// <example>
    /// This sample shows how to generate an AES key.
    /// <code language="cs">
    /// AES aes = new AES();
    /// </code>
    /// This sample shows how to generate an AES key with password (byte[]).
    /// <code language="cs">
    /// AES aes2 = new AES(new byte[2], new byte[2]);
    /// </code>
    /// This sample shows how to get the AES key.
    /// <code language="cs">
    /// AES aes = new AES();
    /// byte[] myKey = aes.GetKey();
    /// </code>
    /// This sample shows how to get the AES initialization vector (IV).
    /// <code language="cs">
    /// AES aes = new AES();
    /// byte[] myIV = aes.GetIV();
    /// </code>
    /// This sample shows how to encrypt with AES.
    /// <code language="cs">
    /// AES aes = new AES();
    /// string dataToEncrypt = "MySecretDataToEncrypt";
    /// string encryptResult = aes.Encrypt(dataToEncrypt);
    /// </code>
    /// This sample shows how to decrypt with AES.
    /// <code language="cs">
    /// AES aes = new AES();
    /// string dataToDecrypt = "MySecretDataToDecrypt";
    /// string decryptResult = aes.Decrypt(dataToDecrypt);
    /// </code>
    /// </example>
    public class AES
    {
        /// <summary>
        /// The AES cryptographic.
        /// </summary>
        private Aes aes;

        /// <summary>
        /// Generate an AES key.
        /// </summary>
        public AES()
        {
            // The key exists only in this instance. Data encrypted with it can be decrypted later
            // only if GetKey was saved.
            aes = Aes.Create();
            aes.GenerateKey();
            // Encrypt and Decrypt never use this IV, because each message carries its own.
            aes.GenerateIV();
        }

        /// <summary>
        /// Generate an AES key with password (byte[]).
        /// </summary>
        /// <param name="key">Array of byte used as key to encrypt data</param>
        /// <param name="iv">Array of byte kept as initialization vector (IV); each message is encrypted with a new one</param>
        public AES(byte[] key, byte[] iv)
        {
            aes = Aes.Create();
            aes.Key = key;
            // The Key setter accepts only 16, 24 or 32 bytes, and the IV setter only 16. Other
            // lengths throw.
            aes.IV = iv;
        }

        /// <summary>
        /// Get the AES key.
        /// </summary>
        /// <returns>The AES key as array of byte.</returns>
        public byte[] GetKey()
        {
            return aes.Key;
        }

        /// <summary>
        /// Get the AES initialization vector (IV).
        /// </summary>
        /// <returns>The AES initialization vector (IV) as array of byte.</returns>
        public byte[] GetIV()
        {
            return aes.IV;
        }

        /// <summary>
        /// Encrypt with AES.
        /// </summary>
        /// <param name="DataToEncrypt">Plaintext data to encrypt</param>
        /// <returns>The encrypted data, led by its initialization vector (IV)</returns>
        public string Encrypt(string DataToEncrypt)
        {
            // AES has a 128-bit block, so this is a fresh 16-byte IV for every message. The same
            // plaintext therefore encrypts differently each time.
            byte[] iv = RandomNumberGenerator.GetBytes(aes.BlockSize / 8);
            ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, iv);

            byte[] encrypted;
            using (MemoryStream msEncrypt = new MemoryStream())
            {
                // The IV is written before the CryptoStream is attached, so the output is 16 IV
                // bytes followed by the ciphertext. Decrypt depends on this layout.
                msEncrypt.Write(iv, 0, iv.Length);
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    // StreamWriter writes UTF-8 by default, and the StreamReader in Decrypt reads
                    // it back the same way.
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(DataToEncrypt);
                    }

                    // This read happens only after the StreamWriter is disposed. Disposing it
                    // closes the CryptoStream, which writes the final padded block, and ToArray
                    // still works on the closed MemoryStream.
                    encrypted = msEncrypt.ToArray();
                }
            }

            // Return the encrypted bytes from the memory stream.
            return Convert.ToBase64String(encrypted);
        }

        /// <summary>
        /// Decrypt with AES.
        /// </summary>
        /// <param name="DataToDecrypt">Ciphertext data to decrypt, led by its initialization vector (IV)</param>
        /// <returns>The decrypted data</returns>
        public string Decrypt(string DataToDecrypt)
        {
            byte[] cipher = Convert.FromBase64String(DataToDecrypt);

            // The first 16 bytes are the IV. Input shorter than that throws when slicing.
            byte[] iv = cipher[..(aes.BlockSize / 8)];
            ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, iv);

            // Declare the string used to hold
            // the decrypted text.
            string plaintext = null;

            // Create the streams used for decryption.
            using (MemoryStream msDecrypt = new MemoryStream(cipher, iv.Length, cipher.Length - iv.Length))
            {
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                {
                    using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                    {
                        // Read the decrypted bytes from the decrypting stream
                        // and place them in a string.
                        plaintext = srDecrypt.ReadToEnd();
                    }
                }
            }

            return plaintext;
        }
    }
}
