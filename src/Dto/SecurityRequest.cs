/*
 * Base request carrying Entropy and SerialNumber, with a validity check, the name/value form that
 * HMAC signing uses, and a readable string form.
 */
namespace Torritix.Pla.P1.Common.Dto
{
    using System.Collections.Specialized;

    public class SecurityRequest : ISecurityRequest
    {
        public SecurityRequest()
        {
        }

        public string Entropy { get; set; }

        public string SerialNumber { get; set; }

        /// <summary>
        /// True only when both fields hold non-whitespace text; null, empty or blank values fail.
        /// </summary>
        public virtual bool IsValidRequest
        {
            get
            {
                return !string.IsNullOrWhiteSpace(this.Entropy) && !string.IsNullOrWhiteSpace(this.SerialNumber);
            }
        }

        /// <summary>
        /// Virtual so derived requests can add their own fields to what HmacHelper.GenerateHmac
        /// signs.
        /// </summary>
        public virtual NameValueCollection ToNameValueCollection()
        {
            return new NameValueCollection
                       {
                           { "Entropy", this.Entropy },
                           { "SerialNumber", this.SerialNumber }
                       };
        }

        public override string ToString()
        {
            return string.Format("Entropy: {0}, SerialNumber: {1}", this.Entropy, this.SerialNumber);
        }
    }
}
