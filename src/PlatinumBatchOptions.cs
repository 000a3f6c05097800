namespace Torritix.Pla.P1.Common
{
    /// <summary>
    /// Platinum batch options.
    /// </summary>
    public class PlatinumBatchOptions
    {
        #region Static members.

        /// <summary>
        /// Place holder for instance
        /// </summary>
        public static PlatinumBatchOptions _instance;

        /// <summary>
        /// Lock to create singleton instance.
        /// </summary>
        static readonly object _instanceLock = new object();

        /// <summary>
        /// Return an instance of PlatinumBatchOptions
        /// </summary>
        /// <returns>PlatinumBatchOptions</returns>
        public static PlatinumBatchOptions GetInstance(PlatinumBatchOptions batchOptions)
        {
            // lazy initialisation
            if (_instance == null)
            {
                // Checked again under the lock so two threads racing past the first check cannot
                // both assign.
                lock (_instanceLock)
                {
                    if (_instance == null)
                    {
                        _instance = batchOptions ;
                    }
                }
            }

            return _instance;
        }

        #endregion Static members.

        /// <summary>
        /// GEt or Set Batch interval between sends.
        /// </summary>
        public int BatchSendIntervalInSeconds { get; set; }  = 180;

        /// <summary>
        /// Get or Set Interval with in the devices will be refreshed for information.
        /// </summary>
        public int ProfileRefereshIntervalInSeconds { get; set; }  = 86400;

        /// <summary>
        /// Get or set device profile expiration. Default is 2 days.
        /// </summary>
        public int ProfileExpirationInSeconds { get; set; } = 172800;

        /// <summary>
        /// Get or set batch size.
        /// </summary>
        public int BatchSize { get; set; } = 25;

        /// <summary>
        /// Get or set try count to send the batch.
        /// </summary>
        public int BatchSendRetryCount { get; set; } = 1;

        /// <summary>
        /// Get or set threshold to send the event forcefully. Default is 15 minutes.
        /// </summary>
        public int SendThresholdInSeconds { get; set; } = 900;

        /// <summary>
        /// Get or set delayed start  waiting time. Default is 1 min.
        /// </summary>
        public int DelayedStartInSeconds { get; set; } = 60;

        /// <summary>
        /// Get or set maximum number of messages that can be stored in batch at one time.
        /// </summary>
        public int MaxStoredMessages { get; set; } = 1000;
    }
}
