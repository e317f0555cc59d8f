using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;

using Command.UI.Localization;

namespace Command.MNEReader.Services
{
    /// <summary>
    /// Decrypts a .mne file: a 16-byte salt, a 16-byte IV, then the .cme encrypted with
    /// AES-256-CBC (PKCS7), the key from the password by PBKDF2 (SHA-256, 100000 iterations).
    /// </summary>
    public static class MneDecryptor
    {
        private const int SALT_SIZE = 16;
        private const int IV_SIZE = 16;
        private const int KEY_SIZE = 32;
        private const int ITERATIONS = 100000;

        /// <summary>
        /// Writes the .cme beside the .mne, under the same name, and returns its path. A wrong
        /// password or a damaged file throws InvalidDataException, a cancel through token throws
        /// OperationCanceledException, and neither leaves any output. progress, when given, gets
        /// the part of the file read so far, from 0 to 1.
        /// </summary>
        public static string Decrypt(string mnePath, string password, CancellationToken token, IProgress<double> progress)
        {
            string cmePath = Path.ChangeExtension(mnePath, ".cme");
            string partPath = cmePath + ".part";
            try
            {
                using (FileStream input = File.OpenRead(mnePath))
                {
                    byte[] salt = new byte[SALT_SIZE];
                    byte[] iv = new byte[IV_SIZE];
                    if (input.Read(salt, 0, SALT_SIZE) != SALT_SIZE || input.Read(iv, 0, IV_SIZE) != IV_SIZE)
                    {
                        throw new InvalidDataException(Strings.MNEReader_WrongPassword);
                    }

                    using (Aes aes = Aes.Create())
                    using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(password, salt, ITERATIONS, HashAlgorithmName.SHA256))
                    using (CryptoStream decrypting = new CryptoStream(input, aes.CreateDecryptor(kdf.GetBytes(KEY_SIZE), iv), CryptoStreamMode.Read))
                    using (FileStream output = File.Create(partPath))
                    {
                        byte[] buffer = new byte[81920];
                        int read;
                        while ((read = decrypting.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            token.ThrowIfCancellationRequested();
                            output.Write(buffer, 0, read);
                            if (progress != null)
                            {
                                progress.Report((double)input.Position / input.Length);
                            }
                        }
                    }
                }

                // File.Move does not replace an earlier .cme.
                File.Delete(cmePath);
                File.Move(partPath, cmePath);
                return cmePath;
            }
            catch (CryptographicException)
            {
                // The padding of the last block is wrong. A cancelled run, whose last block is
                // cut short, fails here as well.
                token.ThrowIfCancellationRequested();
                throw new InvalidDataException(Strings.MNEReader_WrongPassword);
            }
            finally
            {
                // What a failed or cancelled run left.
                File.Delete(partPath);
            }
        }
    }
}
