/*
 * Holds the settings a message client needs: endpoint, keys, timeout, proxy, version, folder,
 * batch and log options. Two getters adjust their values when read, and IsValidConfiguration
 * requires five of the strings to be filled in.
 */
namespace Torritix.Pla.P1.Common
{
    public class MessageClientConfiguration
    {
        public const int TimeOut_Default = 30;

        private string _websvcendpoint;

        private int _timeout;

        public string WebSvcEndPoint
        {
            get
            {
                // Base URL fix for edge cases, such as user without a trailing "slash" 
          if (!string.IsNullOrWhiteSpace(this._websvcendpoint) && !this._websvcendpoint.EndsWith("/")) {
            // The slash is stored back into the field, so later reads return the same text without
            // appending again; for example "api/v1" becomes "api/v1/".
            this._websvcendpoint = this._websvcendpoint + "/";
          }

                return this._websvcendpoint;
            }
            set { this._websvcendpoint = value; }
        }

        public string SecretKey { get; set; }

        public string ApiKey { get; set; }

        public int Timeout
        {
            get
            {
                // The field starts at 0, so a timeout that was never set, or was set to zero or
                // below, reads as TimeOut_Default; the getter only returns positive values.
                if (this._timeout <= 0)
                {
                    this._timeout = TimeOut_Default;
                }

                return this._timeout;
            }
            set
            {
                this._timeout = value;

                if (this._timeout <= 0)
                {
                    this._timeout = TimeOut_Default;
                }
            }
        }

        /// <summary>
        /// This reads WebSvcEndPoint through its getter, which may append the slash. The version
        /// and folder checks use IsNullOrEmpty, so whitespace-only text passes for those two.
        /// </summary>
        public bool IsValidConfiguration
      => !string.IsNullOrWhiteSpace(this.ApiKey)
            && !string.IsNullOrWhiteSpace(this.WebSvcEndPoint)
            && !string.IsNullOrWhiteSpace(this.SecretKey)
            && !string.IsNullOrEmpty(this.ApplicationVersion)
            && !string.IsNullOrEmpty(this.FolderPath);
        public ProxySettings UserProxy { get; set; }

        public string ApplicationVersion { get; set; }

        public string FolderPath { get; set; }

        public PlatinumBatchOptions BatchOptions { get; set; }

        public SDKLogConfiguration SDKLogConfig { get; set; }
    }
}
