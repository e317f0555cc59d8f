using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Xml.Linq;

using Command.UI.Localization;

namespace Command.UI.Utilities
{
    /// <summary>
    /// Reads a .cme evidence file: a ZIP archive with evidence.xml at its root and the videos that
    /// it lists, each with the SHA-256 of its bytes.
    /// </summary>
    public class CmeReader
    {
        private const string EVIDENCE_ENTRY = "evidence.xml";

        private readonly string m_FilePath;
        private readonly Dictionary<string, string> m_Sha256 = new Dictionary<string, string>();

        public Common.FileInfo Info { get; private set; }

        /// <summary>
        /// The videos' entry names, in the order of evidence.xml.
        /// </summary>
        public List<string> Videos { get; private set; }

        /// <summary>
        /// Throws InvalidDataException, with a message naming the file, when it is no ZIP archive
        /// or has no evidence.xml.
        /// </summary>
        public CmeReader(string filePath)
        {
            m_FilePath = filePath;
            Videos = new List<string>();

            using (ZipArchive zip = OpenArchive())
            {
                ZipArchiveEntry entry = zip.GetEntry(EVIDENCE_ENTRY);
                if (entry == null)
                {
                    throw new InvalidDataException(string.Format(Strings.CmeReader_NoEvidence, Path.GetFileName(filePath)));
                }

                XElement evidence;
                using (Stream stream = entry.Open())
                {
                    evidence = XElement.Load(stream);
                }

                Info = new Common.FileInfo
                {
                    CaseName = (string)evidence.Attribute("CaseName"),
                    FileUserName = (string)evidence.Attribute("UserName"),
                    ServerName = (string)evidence.Attribute("ServerName"),
                };

                foreach (XElement video in evidence.Elements("Video"))
                {
                    string file = (string)video.Attribute("File");
                    Videos.Add(file);
                    m_Sha256[file] = (string)video.Attribute("Sha256");
                }
            }
        }

        /// <summary>
        /// Reads the file again, and names each video that is missing or whose SHA-256 differs
        /// from evidence.xml. An empty list means that the file is intact.
        /// </summary>
        public List<string> Verify()
        {
            List<string> failed = new List<string>();

            using (ZipArchive zip = OpenArchive())
            using (SHA256 sha = SHA256.Create())
            {
                foreach (string video in Videos)
                {
                    ZipArchiveEntry entry = zip.GetEntry(video);
                    if (entry == null)
                    {
                        failed.Add(video);
                        continue;
                    }

                    byte[] hash;
                    using (Stream stream = entry.Open())
                    {
                        hash = sha.ComputeHash(stream);
                    }

                    if (!string.Equals(BitConverter.ToString(hash).Replace("-", ""), m_Sha256[video], StringComparison.OrdinalIgnoreCase))
                    {
                        failed.Add(video);
                    }
                }
            }

            return failed;
        }

        /// <summary>
        /// Writes each video that the archive holds into folder, under its file name. A missing
        /// one is left for Verify to name.
        /// </summary>
        public void ExtractVideos(string folder)
        {
            using (ZipArchive zip = OpenArchive())
            {
                foreach (string video in Videos)
                {
                    ZipArchiveEntry entry = zip.GetEntry(video);
                    if (entry != null)
                    {
                        entry.ExtractToFile(Path.Combine(folder, Path.GetFileName(video)), true);
                    }
                }
            }
        }

        private ZipArchive OpenArchive()
        {
            try
            {
                return ZipFile.OpenRead(m_FilePath);
            }
            catch (InvalidDataException)
            {
                throw new InvalidDataException(string.Format(Strings.CmeReader_NotZip, Path.GetFileName(m_FilePath)));
            }
        }
    }
}
