/*
 * Holds SDK log settings: a level, plus size and retention limits that default to 5242880 bytes
 * per file and 5 retained files.
 */
namespace Torritix.Pla.P1.Common
{
    public class SDKLogConfiguration
    {
        internal const long DEFAULT_FILE_SIZE_LIMIT = 5242880; // 5 MB in bytes
        internal const int DEFAULT_RETAIN_FILE_COUNT_LIMIT = 5;

        public SDKLogLevel LogLevel { get; set; }

        public long FileSizeLimitInBytes { get; set; } = DEFAULT_FILE_SIZE_LIMIT;

        public int RetainedFileCountLimit { get; set; } = DEFAULT_RETAIN_FILE_COUNT_LIMIT; 
    }
}
