/*
 * Tests MneDecryptor.Decrypt, which turns an encrypted .mne back into the .cme beside it. The
 * constructor builds the .mne from WriteCme's bytes as a 16-byte salt, a 16-byte IV and the AES
 * ciphertext. The AES key is 32 bytes derived from "secret" with PBKDF2-SHA256 at 100000
 * iterations. The tests check that the right password recreates case.cme with identical bytes.
 * They also check that a wrong password, a damaged file or a cancelled token throws and leaves
 * only the .mne in the folder.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;

using Command.MNEReader.Services;
using Command.UI.Localization;
using Xunit;

namespace CommandPlayer.Tests
{
    public class MneDecryptorTests : IDisposable
    {
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "MneDecryptorTests_" + Guid.NewGuid().ToString("N"));
        private readonly string m_Mne;
        private readonly byte[] m_Cme;

        /// <summary>
        /// Encrypts a .cme as PROJECT.md describes a .mne, with the password "secret". The salt
        /// and IV are fixed, so that a wrong password fails the same way on every run.
        /// </summary>
        public MneDecryptorTests()
        {
            Directory.CreateDirectory(m_Folder);
            m_Cme = File.ReadAllBytes(CmeReaderTests.WriteCme(m_Folder));
            // The plaintext is removed so the folder holds only the .mne, and a successful
            // decryption must recreate it at this same path.
            File.Delete(Path.Combine(m_Folder, "case.cme"));
            m_Mne = Path.Combine(m_Folder, "case.mne");

            byte[] salt = new byte[16];
            byte[] iv = new byte[16];
            for (int i = 0; i < 16; ++i)
            {
                // The salt is bytes 0 to 15 and the IV 100 to 115.
                salt[i] = (byte)i;
                iv[i] = (byte)(100 + i);
            }

            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes("secret", salt, 100000, HashAlgorithmName.SHA256))
            using (Aes aes = Aes.Create())
            using (FileStream output = File.Create(m_Mne))
            {
                output.Write(salt, 0, salt.Length);
                output.Write(iv, 0, iv.Length);
                // Aes.Create defaults to CBC with PKCS7 padding, and a 32-byte key makes it
                // AES-256.
                byte[] cipher = aes.CreateEncryptor(kdf.GetBytes(32), iv).TransformFinalBlock(m_Cme, 0, m_Cme.Length);
                output.Write(cipher, 0, cipher.Length);
            }
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        private void AssertNoOutput()
        {
            // Exactly one file may remain, so any partial case.cme left behind by a failure fails
            // the test.
            Assert.Equal(new[] { m_Mne }, Directory.GetFiles(m_Folder));
        }

        [Fact]
        public void RightPasswordGivesBackTheCme()
        {
            string cme = MneDecryptor.Decrypt(m_Mne, "secret", CancellationToken.None, null);

            Assert.Equal(Path.Combine(m_Folder, "case.cme"), cme);
            Assert.Equal(m_Cme, File.ReadAllBytes(cme));
        }

        [Fact]
        public void WrongPasswordOrDamagedFileFailsAndLeavesNoCme()
        {
            Assert.Equal(Strings.MNEReader_WrongPassword, Assert.Throws<InvalidDataException>(() => MneDecryptor.Decrypt(m_Mne, "guess", CancellationToken.None, null)).Message);
            AssertNoOutput();

            // Twenty zero bytes are shorter than the 32-byte header plus one 16-byte block, so
            // only the exception type is checked, not its message.
            File.WriteAllBytes(m_Mne, new byte[20]);
            Assert.Throws<InvalidDataException>(() => MneDecryptor.Decrypt(m_Mne, "secret", CancellationToken.None, null));
            AssertNoOutput();
        }

        [Fact]
        public void CancelledDecryptionLeavesNoCme()
        {
            // The token is already cancelled before the call starts.
            Assert.Throws<OperationCanceledException>(() => MneDecryptor.Decrypt(m_Mne, "secret", new CancellationToken(true), null));
            AssertNoOutput();
        }
    }
}
