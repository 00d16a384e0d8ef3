/*
 * Checks the ViceSecurity pieces: password hashing and random strings, AES and RSA round trips,
 * the shared CryptographyHolder, platform detection, and SystemInfo's machine and user values. The
 * RSA alias picks ViceSecurity's class over System.Security.Cryptography.RSA, which the same file
 * imports. The platform and SystemInfo tests expect a Linux host, reading /etc/machine-id
 * directly.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using ViceSecurity.Authorization;
using ViceSecurity.Cryptography;
using ViceSecurity.System;
using Xunit;
using RSA = ViceSecurity.Cryptography.RSA;

namespace ViceServices.Tests
{
    public class ViceSecurityTests
    {
        [Fact]
        public void PasswordHashMatchesOnlyItsPassword()
        {
            HashProperties properties = PasswordHasher.CreateHashProperties("password");

            // The hash is Base64 text that decodes to 32 bytes.
            Assert.Equal(32, Convert.FromBase64String(properties.Hash).Length);
            Assert.InRange(properties.Salt.Length, 20, 24);
            Assert.True(PasswordHasher.VerifyHashProperties("password", properties));
            Assert.False(PasswordHasher.VerifyHashProperties("Password", properties));
            // The salt takes part in verification, so appending one character makes the right
            // password fail.
            Assert.False(PasswordHasher.VerifyHashProperties("password", new HashProperties(properties.Hash, properties.Salt + "x")));
        }

        [Fact]
        public void RandomTokensAndSaltsHaveTheirLengthAndAlphabet()
        {
            string token = PasswordHasher.GetRandomToken();

            // A token is 40 to 44 letters and digits, and two calls are expected to differ.
            Assert.Matches(new Regex("^[0-9a-zA-Z]{40,44}$"), token);
            Assert.NotEqual(token, PasswordHasher.GetRandomToken());
            // Bounds (3, 4) must give exactly 3 characters, and (5, 5) gives 5, so the upper bound
            // is not reached when it is above the lower one.
            Assert.Equal(3, PasswordHasher.GetRandomSalt(3, 4).Length);
            Assert.Equal(5, PasswordHasher.GetRandomSalt(5, 5).Length);
        }

        [Fact]
        public void AesDecryptsWhatItAndAKeySharerEncrypted()
        {
            AES aes = new AES();
            // The second instance gets the first one's key and IV, so it can decrypt what the
            // first one encrypts.
            AES sharer = new AES(aes.GetKey(), aes.GetIV());

            Assert.Equal("secret text", aes.Decrypt(aes.Encrypt("secret text")));
            Assert.Equal("secret text", sharer.Decrypt(aes.Encrypt("secret text")));
            // Encrypting the same text twice with the same instance must give different output.
            Assert.NotEqual(aes.Encrypt("secret text"), aes.Encrypt("secret text"));
        }

        [Fact]
        public void RsaOwnerDecryptsWhatThePublicKeyEncrypted()
        {
            RSA owner = new RSA();
            // This instance holds only the public key, so it can encrypt but not decrypt.
            RSA publicOnly = new RSA(owner.GetPublicKey());
            byte[] data = Encoding.UTF8.GetBytes("secret text");
            string base64 = Convert.ToBase64String(data);

            // Both the Base64-string and the byte-array overloads are checked, for the owner's own
            // output and for output from the public-only instance.
            Assert.Equal(base64, owner.Decrypt(owner.Encrypt(base64)));
            Assert.Equal(data, owner.Decrypt(owner.Encrypt(data)));
            Assert.Equal(base64, owner.Decrypt(publicOnly.Encrypt(base64)));
            Assert.Equal(data, owner.Decrypt(publicOnly.Encrypt(data)));
            // ThrowsAny accepts any CryptographicException subtype thrown by decrypting without
            // the private key.
            Assert.ThrowsAny<CryptographicException>(() => publicOnly.Decrypt(publicOnly.Encrypt(data)));
        }

        [Fact]
        public void CryptographyHolderIsSharedAndItsCiphersWork()
        {
            CryptographyHolder holder = CryptographyHolder.GetCryptographyHolder();
            string base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes("secret text"));

            // Repeated calls must return the very same instance.
            Assert.Same(holder, CryptographyHolder.GetCryptographyHolder());
            Assert.Equal(base64, holder.GetRSA().Decrypt(holder.GetRSA().Encrypt(base64)));
            Assert.Equal("secret text", holder.GetAES().Decrypt(holder.GetAES().Encrypt("secret text")));
        }

        [Fact]
        public void RunningPlatformIsLinux()
        {
            Assert.Equal(Platform.Linux, CurrentPlatform.RunningPlatform());
        }

        [Fact]
        public void SystemInfoIdentifiesTheMachineAndUser()
        {
            // After InitAsync, the values should match GetSystemId's Linux branch and
            // GetDeviseName's non-Windows branch.
            SystemInfo.InitAsync();

            Assert.Equal(File.ReadAllText("/etc/machine-id").Trim(), SystemInfo.SystemId);
            Assert.Equal(Environment.UserDomainName + "\\" + Environment.UserName, SystemInfo.DeviseName);
        }
    }
}
