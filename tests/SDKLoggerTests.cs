/*
 * Drives SDKLogger through configure, log and dispose cycles and then reads the files it leaves
 * behind. Each log file line must parse as one JSON entry with Level, Message, CorrelationId,
 * TimeStamp and, for errors, Exception. The tests check level filtering, secret masking and what
 * happens when there is no usable folder.
 */
namespace Torritix.Pla.P1.Common.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using Newtonsoft.Json.Linq;
    using Xunit;

    /// <summary>
    /// SDKLogger is process-wide, so all its tests stay in this one class and each ends with Dispose.
    /// </summary>
    public class SDKLoggerTests
    {
        /// <summary>
        /// A new GUID folder for each test keeps entries from earlier runs out of the files that
        /// are read.
        /// </summary>
        private static MessageClientConfiguration Configuration(SDKLogLevel level)
        {
            return new MessageClientConfiguration
            {
                ApiKey = "key",
                FolderPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")),
                SDKLogConfig = new SDKLogConfiguration { LogLevel = level },
            };
        }

        private static string LogFolder(MessageClientConfiguration configuration)
        {
            // The logger writes under FolderPath, then a subfolder named by ApiKey, then Log.
            return Path.Combine(configuration.FolderPath, configuration.ApiKey, "Log");
        }

        private static List<JObject> Entries(MessageClientConfiguration configuration)
        {
            // Reads every file in the folder and parses each line as one JSON object.
            return Directory.GetFiles(LogFolder(configuration)).SelectMany(File.ReadAllLines).Select(JObject.Parse).ToList();
        }

        [Fact]
        public void WritesOneJsonEntryALineWithTheHeaderValueMasked()
        {
            var configuration = Configuration(SDKLogLevel.All);
            SDKLogger.ConfigureLogger(configuration);
            // A value stored under CORRELATIONID_KEY becomes the entry's CorrelationId.
            SDKLogger.Info(new Dictionary<string, string> { [SDKLogger.CORRELATIONID_KEY] = "c-1" }, "sent");
            SDKLogger.Error(new Dictionary<string, string> { [SDKLogger.CORRELATIONID_KEY] = "c-2" }, "failed", new InvalidOperationException("refused, PlatinumHmac: abc123"));
            // Entries are read only after Dispose, which ends the logger's use of the folder.
            SDKLogger.Dispose();

            var entries = Entries(configuration);
            Assert.Equal(2, entries.Count);
            Assert.Equal(new[] { "Info", "sent", "c-1" }, new[] { (string)entries[0]["Level"], (string)entries[0]["Message"], (string)entries[0]["CorrelationId"] });
            Assert.Equal(new[] { "Error", "failed", "c-2" }, new[] { (string)entries[1]["Level"], (string)entries[1]["Message"], (string)entries[1]["CorrelationId"] });
            Assert.All(entries, e => Assert.NotNull(e["TimeStamp"]));
            var exception = (string)entries[1]["Exception"];
            Assert.Contains("System.InvalidOperationException: refused, PlatinumHmac: ", exception);
            // The exception type and message text remain, but the header value after the name is
            // gone.
            Assert.DoesNotContain("abc123", exception);
        }

        [Fact]
        public void LevelNoneCreatesNoLogFolder()
        {
            var configuration = Configuration(SDKLogLevel.None);
            SDKLogger.ConfigureLogger(configuration);
            SDKLogger.Info("sent");
            SDKLogger.Error("failed");
            SDKLogger.Dispose();

            // With level None, nothing is logged and the Log folder is never created.
            Assert.False(Directory.Exists(LogFolder(configuration)));
        }

        [Fact]
        public void LevelInfoWritesNoErrorEntry()
        {
            var configuration = Configuration(SDKLogLevel.Info);
            SDKLogger.ConfigureLogger(configuration);
            SDKLogger.Info("sent");
            SDKLogger.Error(new InvalidOperationException("failed"));
            SDKLogger.Dispose();

            // Level Info lets info entries through but drops the error entry, so exactly one entry
            // remains.
            Assert.Equal("Info", (string)Assert.Single(Entries(configuration))["Level"]);
        }

        [Fact]
        public void NullFolderPathReachesTheCaller()
        {
            var configuration = Configuration(SDKLogLevel.All);
            configuration.FolderPath = null;

            // A null FolderPath makes ConfigureLogger throw to the caller. Dispose still runs, so
            // the next test starts from a clean logger.
            Assert.ThrowsAny<ArgumentException>(() => SDKLogger.ConfigureLogger(configuration));
            SDKLogger.Dispose();
        }
    }
}
