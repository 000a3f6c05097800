namespace Torritix.Pla.P1.Common.Security
{
    using System.Security.Cryptography;

    /// <summary>
    /// Cryptographically strong random numbers.
    /// </summary>
    public class SecureRandom
    {
        /// <summary>
        /// Returns a random integer from minValue up to but not including maxValue.
        /// </summary>
        public int Next(int minValue, int maxValue)
        {
            return RandomNumberGenerator.GetInt32(minValue, maxValue);
        }
    }
}
