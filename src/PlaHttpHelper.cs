using System.Linq;
using System.Net.Http.Headers;

namespace Torritix.Pla.P1.Common
{
    /// <summary>
    /// HTTP related helper message, like headers.
    /// </summary>
    public static class PlaHttpHelper
    {
        #region Http Headers

        /// <summary>
        /// Header HTTP header name
        /// </summary>
        public const string AuthorizationHeaderName = "PlatinumAuthorizationKey";

        /// <summary>
        /// Header HTTP Hmac Header name
        /// </summary>
        public const string HmacHeaderName = "PlatinumHmac";

        /// <summary>
        /// Get the APIKey from the header.
        /// </summary>
        /// <param name="headers">Headers to read.</param>
        /// <returns>The api key from header.</returns>
        public static string HeaderApiKey(HttpRequestHeaders headers)
        {
            string apiKey = string.Empty;
            if (headers != null && headers.Contains(AuthorizationHeaderName))
            {
                // The header is checked with Contains first, so GetValues finds it in any letter
                // case; only the first value is returned.
                apiKey = headers.GetValues(AuthorizationHeaderName).FirstOrDefault();
            }

            return apiKey;
        }

        /// <summary>
        /// Get the Hmac from the header
        /// </summary>
        /// <param name="headers">Headers to read.</param>
        /// <returns>the HMAC from headers</returns>
        public static string HeaderHmac(HttpRequestHeaders headers)
        {
            string hmac = string.Empty;
            if (headers != null && headers.Contains(HmacHeaderName))
            {
                // Same rule as for the API key: only the first value of a repeated header is
                // returned, or an empty string when absent.
                hmac = headers.GetValues(HmacHeaderName).FirstOrDefault();
            }

            return hmac;
        }

        #endregion Http Headers
    }
}
