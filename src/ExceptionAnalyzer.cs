namespace Torritix.Pla.P1.Common
{
    using System;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Prepares exceptions for the SDK log, so no secret reaches the file.
    /// </summary>
    public static class ExceptionAnalyzer
    {
        private const string Mask = "*****";

        /// <summary>
        /// Finds the value after a secret's name, written as name: value, name=value or
        /// "name":"value", in any letter case.
        /// </summary>
        private static readonly Regex SecretValue = new Regex(
            "(?<name>\"?(?:" + PlaHttpHelper.AuthorizationHeaderName + "|" + PlaHttpHelper.HmacHeaderName + "|"
                + nameof(MessageClientConfiguration.SecretKey) + "|" + nameof(MessageClientConfiguration.ApiKey)
                + ")\"?\\s*[:=]\\s*)(?:\"[^\"]*\"|[^\\s,;\"]+)",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Returns null for a null exception, else an exception whose text is the original's
        /// (type, message, inner exceptions and stack trace) with every secret value masked.
        /// The exception passed in is left unchanged.
        /// </summary>
        public static Exception HideSensitiveData(Exception exception)
        {
            if (exception == null)
            {
                return null;
            }

            return new MaskedException(HideSecrets(exception.Message), HideSecrets(exception.ToString()));
        }

        private static string HideSecrets(string text)
        {
            return SecretValue.Replace(text, m => m.Groups["name"].Value + (m.Value.EndsWith("\"") ? "\"" + Mask + "\"" : Mask));
        }

        /// <summary>
        /// Carries the masked text of another exception.
        /// </summary>
        private sealed class MaskedException : Exception
        {
            private readonly string _text;

            public MaskedException(string message, string text) : base(message)
            {
                this._text = text;
            }

            public override string ToString()
            {
                return this._text;
            }
        }
    }
}
