/*
 * Plain data holder for an event hub endpoint: its address, credentials, token timing, partition
 * count and ordering hints, plus one computed property that reports token expiry.
 */
namespace Torritix.Pla.P1.Common.Dto
{
    using System;

    /// <summary>
    /// EndPointInfo model
    /// </summary>
    public class EndPointInfo
    {
        public string NamespaceUrl { get; set; }

        public string EventHubName { get; set; }

        public string EventHubKey { get; set; }

        public string RuleName { get; set; }

        public string Token { get; set; }

        public DateTime CreatedUtc { get; set; }

        public DateTime ExpiresUtc { get; set; }

        public TimeSpan TokenTimeToLive { get; set; }

        public string Publisher { get; set; }

        public string ConnectionString { get; set; }

        public int ParitionCount { get; set; }

        /// <summary>
        /// True once the current UTC time reaches ExpiresUtc; an unset ExpiresUtc
        /// (DateTime.MinValue) therefore reads as already expired.
        /// </summary>
        public bool HasExpired
        {
            get
            {
                return DateTime.UtcNow >= ExpiresUtc;
            }
        }

        public int Priority { get; set; }

        public string ProtocolOrder { get; set; }

        public override string ToString()
        {
            return base.ToString();
        }
    }
}
