namespace Torritix.Pla.P1.Common.Dto
{
    /// <summary>
    /// Public interface for all Hmac requests
    /// </summary>
    public interface ISecurityRequest
    {
        /// <summary>
        /// These are the two fields SecurityRequest signs through ToNameValueCollection.
        /// </summary>
        string Entropy { get; set; }

        string SerialNumber { get; set; }
    }
}
