/*
 * Process-wide file logging built on Serilog. ConfigureLogger must run first: it normalises the
 * size and retention settings, creates the log folder, sets the two flags that decide whether Info
 * and Error calls write anything, and builds the single shared logger. Each Info and Error
 * overload checks its flag, builds a fresh dictionary (copying any caller data) with Level,
 * Message and Exception entries, and hands it to LogToFile, which adds a timestamp and writes it
 * as one structured entry. Failures while logging go to Trace rather than being thrown, and
 * Dispose returns everything to the unconfigured state.
 */
namespace Torritix.Pla.P1.Common
{
    using Serilog;
    using Serilog.Events;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// None turns logging off and All enables both kinds; Info and Error each enable only their own
    /// kind, so Info does not also record errors.
    /// </summary>
    public enum SDKLogLevel
    {
        None,
        All,
        Info,
        Error
    }

    public static class SDKLogger
    {
        public const string CORRELATIONID_KEY = "CorrelationId";
        /// <summary>
        /// The logger writes the entries under these keys and under Level itself, replacing any
        /// caller value of the same name when the overload sets them; TimeStamp is always replaced.
        /// </summary>
        internal const string TIMESTAMP_KEY = "TimeStamp";
        internal const string EXCEPTION_KEY = "Exception";
        internal const string MESSAGE_KEY = "Message";
        public const string EVENT_SENT_TYPE_KEY = "SentType";
        private const string LOG_LEVEL = "Level";
        private const string INFO_KEY = "Info";
        private const string ERROR_KEY = "Error";
        /// <summary>
        /// Local time with milliseconds and UTC offset, formatted with the invariant culture in
        /// LogToFile.
        /// </summary>
        private const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss.fff zzz";
        /// <summary>
        /// Null until ConfigureLogger builds it and again after Dispose; the public methods test
        /// the flags below before writing.
        /// </summary>
        private static Serilog.Core.Logger _sdkLogger;
        private static bool _canLogInfo;
        private static bool _canLogError;

        /// <summary>
        /// Creates a logger from the given configuration.
        /// Does nothing if no configuration is given or a logger already exists.
        /// </summary>
        public static void ConfigureLogger(MessageClientConfiguration configuration)
        {
            try
            {
                if (configuration == null || _sdkLogger != null)
                {
                    return;
                }

                // Missing settings are filled in on the caller's configuration object itself, so
                // the caller sees the defaults afterwards.
                if (configuration.SDKLogConfig == null)
                {
                    configuration.SDKLogConfig = new SDKLogConfiguration();
                }

                //
                // create log only if it's required
                //
                if (configuration.SDKLogConfig.LogLevel != SDKLogLevel.None)
                {
                    // Limits below 512000 bytes, including zero and negatives, are replaced by the
                    // default (5 MiB) rather than raised to 512000.
                    if (configuration.SDKLogConfig.FileSizeLimitInBytes < 512000)
                    {
                        configuration.SDKLogConfig.FileSizeLimitInBytes = SDKLogConfiguration.DEFAULT_FILE_SIZE_LIMIT;
                    }

                    // Zero or negative counts fall back to the default of five files.
                    if (configuration.SDKLogConfig.RetainedFileCountLimit < 1)
                    {
                        configuration.SDKLogConfig.RetainedFileCountLimit = SDKLogConfiguration.DEFAULT_RETAIN_FILE_COUNT_LIMIT;
                    }

                    // Log files go to FolderPath/ApiKey/Log; a null FolderPath or ApiKey makes
                    // Path.Combine throw ArgumentNullException, which the ArgumentException
                    // handler below passes on to the caller.
                    var logFolder = Path.Combine(configuration.FolderPath, configuration.ApiKey, "Log");
                    // Throws if the folder's parent is a symbolic link or junction; that is not an
                    // ArgumentException, so it is only traced and no logger is built.
                    SecureFileHelper.CreateSecureDirectory(logFolder);

                    // Serilog's daily rolling inserts the day stamp before the extension, and
                    // rolling on size adds a sequence number, so several files share this base
                    // name.
                    var path = Path.Combine(logFolder, "PlatinumLog_.log");
                    // Only the rendered message is written, with no Serilog timestamp or level, so
                    // those travel inside the logged dictionary instead.
                    var outputTemplate = "{Message:lj}";

                    // Level filtering happens here through the flags, since every write below goes
                    // out at Information level.
                    switch (configuration.SDKLogConfig.LogLevel)
                    {
                        case SDKLogLevel.All:
                            _canLogInfo = true;
                            _canLogError = true;
                            break;

                        case SDKLogLevel.Info:
                            _canLogInfo = true;
                            _canLogError = false;
                            break;

                        case SDKLogLevel.Error:
                            _canLogInfo = false;
                            _canLogError = true;
                            break;

                        default:
                            _canLogInfo = false;
                            _canLogError = false;
                            break;
                    }

                    // shared lets several processes append to the same file; when a file reaches
                    // the size limit a new one starts, and files beyond the retained count are
                    // deleted.
                    _sdkLogger = new Serilog.LoggerConfiguration()
                        .WriteTo.File(
                            path,
                            restrictedToMinimumLevel: LogEventLevel.Information,
                            outputTemplate: outputTemplate,
                            fileSizeLimitBytes: configuration.SDKLogConfig.FileSizeLimitInBytes,
                            shared: true,
                            rollingInterval: RollingInterval.Day,
                            rollOnFileSizeLimit: true,
                            retainedFileCountLimit: configuration.SDKLogConfig.RetainedFileCountLimit
                        )
                        .CreateLogger();
                }
                else
                {
                    _canLogInfo = false;
                    _canLogError = false;
                }
            }
            catch (ArgumentException)
            {
                throw;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.ToString());
            }
        }

        /// <summary>
        /// Writes a Level/Message pair through SDKLog when Info is enabled and otherwise does
        /// nothing.
        /// </summary>
        public static void Info(string value)
        {
            if (_canLogInfo)
            {
                SDKLog(INFO_KEY, value);
            }
        }

        public static void Info(Dictionary<string, string> data, string info)
        {
            if (_canLogInfo)
            {
                try
                {
                    // Copying leaves the caller's dictionary unchanged; a null dictionary starts
                    // empty.
                    data = data == null ? new Dictionary<string, string>() : new Dictionary<string, string>(data);
                    data[LOG_LEVEL] = SDKLogLevel.Info.ToString();
                    data[MESSAGE_KEY] = info;

                    LogToFile(data);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceError(ex.ToString());
                }
            }
        }

        public static void Info(Dictionary<string, string> data, string key, string value, string info)
        {
            if (_canLogInfo)
            {
                try
                {
                    data = data == null ? new Dictionary<string, string>() : new Dictionary<string, string>(data);
                    data[LOG_LEVEL] = SDKLogLevel.Info.ToString();
                    data[MESSAGE_KEY] = info;
                    // Set last, so a key of Level or Message replaces those entries; a null key
                    // throws, which is traced, and nothing is written.
                    data[key] = value;

                    LogToFile(data);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceError(ex.ToString());
                }
            }
        }

        public static void Error(string value)
        {
            if (_canLogError)
            {
                SDKLog(ERROR_KEY, value);
            }
        }

        public static void Error(Dictionary<string, string> data, string errorMessage)
        {
            if (_canLogError)
            {
                try
                {
                    data = data == null ? new Dictionary<string, string>() : new Dictionary<string, string>(data);
                    data[LOG_LEVEL] = SDKLogLevel.Error.ToString();
                    data[MESSAGE_KEY] = errorMessage;

                    LogToFile(data);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceError(ex.ToString());
                }
            }
        }

        public static void Error(Dictionary<string, string> data, Exception exception)
        {
            if (_canLogError)
            {
                try
                {
                    data = data == null ? new Dictionary<string, string>() : new Dictionary<string, string>(data);
                    data[LOG_LEVEL] = SDKLogLevel.Error.ToString();
                    // The exception passes through ExceptionAnalyzer.HideSensitiveData before
                    // being turned into text; this overload adds no Message entry.
                    data[EXCEPTION_KEY] = ExceptionAnalyzer.HideSensitiveData(exception)?.ToString();

                    LogToFile(data);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceError(ex.ToString());
                }
            }
        }

        public static void Error(Dictionary<string, string> data, string errorMessage, Exception exception)
        {
            if (_canLogError)
            {
                try
                {
                    data = data == null ? new Dictionary<string, string>() : new Dictionary<string, string>(data);
                    data[LOG_LEVEL] = SDKLogLevel.Error.ToString();
                    data[MESSAGE_KEY] = errorMessage;
                    data[EXCEPTION_KEY] = ExceptionAnalyzer.HideSensitiveData(exception)?.ToString();

                    LogToFile(data);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceError(ex.ToString());
                }
            }
        }

        public static void Error(Dictionary<string, string> data, string key, string value, string errorMessage)
        {
            if (_canLogError)
            {
                try
                {
                    data = data == null ? new Dictionary<string, string>() : new Dictionary<string, string>(data);
                    data[LOG_LEVEL] = SDKLogLevel.Error.ToString();
                    data[MESSAGE_KEY] = errorMessage;
                    // As in the matching Info overload, this runs last and can replace Level or
                    // Message.
                    data[key] = value;

                    LogToFile(data);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceError(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Builds a fresh dictionary, so there is no caller data to copy.
        /// </summary>
        public static void Error(string message, Exception exception)
        {
            if (_canLogError)
            {
                try
                {
                    var data = new Dictionary<string, string>
                    {
                        [LOG_LEVEL] = SDKLogLevel.Error.ToString(),
                        [MESSAGE_KEY] = message,
                        [EXCEPTION_KEY] = ExceptionAnalyzer.HideSensitiveData(exception)?.ToString(),
                    };

                    LogToFile(data);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceError(ex.ToString());
                }
            }
        }

        public static void Error(Exception exception)
        {
            if (_canLogError)
            {
                try
                {
                    var data = new Dictionary<string, string>
                    {
                        [LOG_LEVEL] = SDKLogLevel.Error.ToString(),
                        [EXCEPTION_KEY] = ExceptionAnalyzer.HideSensitiveData(exception)?.ToString(),
                    };

                    LogToFile(data);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceError(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Shared by the string-only Info and Error overloads, which pass the level name as text;
        /// the caller has already checked the flag.
        /// </summary>
        private static void SDKLog(string level, string value)
        {
            try
            {
                var data = new Dictionary<string, string>
                {
                    [LOG_LEVEL] = level,
                    [MESSAGE_KEY] = value,
                };

                LogToFile(data);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.ToString());
            }
        }

        private static void LogToFile(Dictionary<string, string> data)
        {
            try
            {
                // Adds to the dictionary it is given; every caller passes a copy or a new
                // dictionary, so caller data is never altered.
                data[TIMESTAMP_KEY] = DateTime.Now.ToString(DATE_FORMAT,
                    System.Globalization.CultureInfo.InvariantCulture);

                // The @ operator makes Serilog serialise the dictionary as a structure instead of
                // calling ToString on it, and the newline ends each entry because the output
                // template has none.
                _sdkLogger.Information("{@Data}\n", data);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.ToString());
            }
        }

        public static void Dispose()
        {
            if (_sdkLogger != null)
            {
                // Clearing the field lets ConfigureLogger build a new logger on its next call; log
                // calls are skipped until then.
                _sdkLogger.Dispose();
                _sdkLogger = null;
                _canLogInfo = false;
                _canLogError = false;
            }
        }
    }
}
