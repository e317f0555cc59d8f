/*
 * Tests the Log class and the DependencyLogger adapter by reading back the log file they write.
 * Log's settings are static, so the constructor points the folder prefix at a unique per-instance
 * name and sets the file prefix. The file is therefore Tests_<app instance GUID>.log in that
 * folder. Dispose resets the level to Error and deletes the folder.
 */
using System;
using System.IO;

using Command.MNEReader.Services;
using Xunit;
using ZensaLix.Command;
using ZensaLix.Command.Data.LocalHost;

namespace CommandPlayer.Tests
{
    public class LogTests : IDisposable
    {
        private readonly string m_Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CommandPlayer_Tests_" + Guid.NewGuid().ToString("N"));

        public LogTests()
        {
            // Only the folder name is given; the tests expect Log to place it under
            // LocalApplicationData, matching m_Folder.
            Log.LogFolderPrefix = Path.GetFileName(m_Folder);
            Log.LogPrefix = "Tests";
        }

        public void Dispose()
        {
            // BaseLogLevel is static, so it is reset here to keep one test's level from leaking
            // into the next.
            Log.BaseLogLevel = Log.LogLevel.Error;
            if (Directory.Exists(m_Folder))
            {
                Directory.Delete(m_Folder, true);
            }
        }

        private string[] Lines()
        {
            string file = Path.Combine(m_Folder, "Tests_" + LocalHostManager.AppInstanceGuid + ".log");
            // Nothing is written until something is logged, so a missing file counts as no lines.
            return File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        }

        [Fact]
        public void DependencyLoggerWritesEachLevelAsItsLine()
        {
            Log.BaseLogLevel = Log.LogLevel.Debug;
            ILogger logger = new DependencyLogger(Log.GetThisLog());

            // The expected mapping is 0 to Debug, 1 to Warn, and both 2 and -3 to Error; each line
            // ends with level, the caller's class name and the message.
            logger.Log(0, "zero");
            logger.Log(1, "one");
            logger.Log(2, "two");
            logger.Log(-3, "minus three");
            // The exception is appended after the message as its type and text.
            logger.LogException(new InvalidOperationException("boom"), "failed");

            string[] lines = Lines();
            Assert.Equal(5, lines.Length);
            Assert.EndsWith(" Debug LogTests zero", lines[0]);
            Assert.EndsWith(" Warn LogTests one", lines[1]);
            Assert.EndsWith(" Error LogTests two", lines[2]);
            Assert.EndsWith(" Error LogTests minus three", lines[3]);
            Assert.EndsWith(" Error LogTests failed System.InvalidOperationException: boom", lines[4]);
        }

        [Fact]
        public void DependencyLoggerWithoutLogDropsEverything()
        {
            Log.BaseLogLevel = Log.LogLevel.Debug;
            // With no Log behind it, the adapter drops every call without throwing and creates no
            // file.
            ILogger logger = new DependencyLogger(null);

            logger.Log(2, "two");
            logger.LogException(new InvalidOperationException("boom"), "failed");

            Assert.Empty(Lines());
        }

        [Fact]
        public void BaseLogLevelKeepsLowerLevelsOut()
        {
            Log log = Log.GetThisLog();

            Log.BaseLogLevel = Log.LogLevel.Error;
            // Debug is below Error and is filtered out; Error's two strings are joined by a space,
            // and Disabled then suppresses even Error.
            log.Debug("hidden");
            log.Error("shown", "detail");
            Log.BaseLogLevel = Log.LogLevel.Disabled;
            log.Error("hidden");

            string[] lines = Lines();
            Assert.Single(lines);
            Assert.EndsWith(" Error LogTests shown detail", lines[0]);
        }
    }
}
