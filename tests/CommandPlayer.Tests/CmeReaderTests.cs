/*
 * Tests a reader for .cme files, which are zip archives holding videos plus an evidence.xml
 * manifest with case attributes and a lowercase SHA-256 hex digest per video. The tests check that
 * the reader exposes the manifest's info, lists and extracts the videos, reports changed or
 * missing videos, and rejects files that are not zips or lack the manifest. Each test instance
 * works in its own temporary folder, which the constructor creates and Dispose deletes with its
 * contents. WriteCme is internal and static because the decryptor tests reuse it to build their
 * plaintext.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

using Command.UI.Localization;
using Command.UI.Utilities;
using Xunit;

namespace CommandPlayer.Tests
{
    public class CmeReaderTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps tests apart, since xUnit creates a fresh instance for each
        /// test.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "CmeReaderTests_" + Guid.NewGuid().ToString("N"));

        public CmeReaderTests()
        {
            Directory.CreateDirectory(m_Folder);
        }

        public void Dispose()
        {
            Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// A .cme of case "Case 7" with cam1.mp4 and cam2.mp4, as PROJECT.md describes it.
        /// </summary>
        internal static string WriteCme(string folder)
        {
            // The name is always case.cme, and MneDecryptorTests deletes the file by that exact
            // path.
            string path = Path.Combine(folder, "case.cme");
            XElement evidence = new XElement("Evidence", new XAttribute("CaseName", "Case 7"), new XAttribute("UserName", "jdoe"), new XAttribute("ServerName", "srv01"));

            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
            using (SHA256 sha = SHA256.Create())
            {
                foreach (string video in new[] { "cam1.mp4", "cam2.mp4" })
                {
                    // The content includes the file name, so the two videos get different bytes
                    // and different hashes.
                    byte[] bytes = Encoding.ASCII.GetBytes("frames of " + video);
                    WriteEntry(zip, video, bytes);
                    // BitConverter gives upper-case pairs joined by dashes, for example 0xAB,0x01
                    // as "AB-01", which becomes "ab01"; a full digest ends up as 64 characters.
                    string hash = BitConverter.ToString(sha.ComputeHash(bytes)).Replace("-", "").ToLowerInvariant();
                    evidence.Add(new XElement("Video", new XAttribute("File", video), new XAttribute("Sha256", hash)));
                }

                // The manifest goes in last, once every Video element and its hash has been added.
                WriteEntry(zip, "evidence.xml", Encoding.UTF8.GetBytes(evidence.ToString()));
            }

            return path;
        }

        private static void WriteEntry(ZipArchive zip, string name, byte[] bytes)
        {
            // Disposing the entry stream closes the entry before the next CreateEntry, since
            // Create mode allows only one open entry at a time.
            using (Stream stream = zip.CreateEntry(name).Open())
            {
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        [Fact]
        public void ReadsInfoAndExtractsVideos()
        {
            CmeReader reader = new CmeReader(WriteCme(m_Folder));
            string videos = Path.Combine(m_Folder, "videos");
            Directory.CreateDirectory(videos);
            reader.ExtractVideos(videos);

            Assert.Equal("Case 7", reader.Info.CaseName);
            Assert.Equal("jdoe", reader.Info.FileUserName);
            Assert.Equal("srv01", reader.Info.ServerName);
            // The names are expected in manifest order.
            Assert.Equal(new[] { "cam1.mp4", "cam2.mp4" }, reader.Videos);
            Assert.Equal("frames of cam2.mp4", File.ReadAllText(Path.Combine(videos, "cam2.mp4")));
        }

        [Fact]
        public void VerifyNamesChangedAndMissingVideos()
        {
            string path = WriteCme(m_Folder);
            CmeReader reader = new CmeReader(path);
            // An unmodified archive yields an empty list; the entries below change under the same
            // reader, so Verify must check the file as it is now.
            Assert.Empty(reader.Verify());

            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Update))
            {
                // cam1.mp4 is rewritten with other bytes so its hash no longer matches, and
                // cam2.mp4 is removed outright; both must be reported.
                zip.GetEntry("cam1.mp4").Delete();
                WriteEntry(zip, "cam1.mp4", Encoding.ASCII.GetBytes("other frames"));
                zip.GetEntry("cam2.mp4").Delete();
            }

            Assert.Equal(new[] { "cam1.mp4", "cam2.mp4" }, reader.Verify());
        }

        [Fact]
        public void FileThatIsNoEvidenceFailsWithItsMessage()
        {
            string text = Path.Combine(m_Folder, "notes.cme");
            File.WriteAllText(text, "just some notes");
            string noEvidence = Path.Combine(m_Folder, "empty.cme");
            using (ZipArchive zip = ZipFile.Open(noEvidence, ZipArchiveMode.Create))
            {
                WriteEntry(zip, "cam1.mp4", new byte[] { 1 });
            }

            // Each message is formatted with the bare file name, not the full path.
            Assert.Equal(string.Format(Strings.CmeReader_NotZip, "notes.cme"), Assert.Throws<InvalidDataException>(() => new CmeReader(text)).Message);
            Assert.Equal(string.Format(Strings.CmeReader_NoEvidence, "empty.cme"), Assert.Throws<InvalidDataException>(() => new CmeReader(noEvidence)).Message);
        }
    }
}
