/*
 * Signs request fields with HMAC-SHA512 and checks received signatures. GenerateHmac turns a
 * NameValueCollection into a canonical string and ComputeHash signs it; MessageHmacMatch
 * recomputes the signature and compares it without stopping at the first difference.
 */
namespace Torritix.Pla.P1.Common.Security
{
    using System;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    using Torritix.Pla.P1.Common.Dto;

    /// <summary>
    /// A class to generate HMAC values based on SecurityRequest type messages
    /// </summary>
    public static class HmacHelper
    {
        public static string GenerateHmac(string secretKey, NameValueCollection nvc)
        {
            var sb = new StringBuilder();
            // Keys are sorted with the default, culture-sensitive string comparer, and any key
            // spelled hmac in any case is skipped so the signature field is never signed;
            // Entropy=e1 and SerialNumber=s1 give Entropy=e1|SerialNumber=s1.
            var keys = nvc.AllKeys.OrderBy(k => k);
            foreach (var key in keys.Where(key => key.ToLower() != "hmac"))
            {
                sb.AppendFormat("{0}={1}|", key, nvc[key]);
            }

            // TrimEnd drops the final separator, and also any trailing | at the end of the last
            // value.
            var plainText = sb.ToString().TrimEnd('|');
            return ComputeHash(secretKey, plainText);
        }

        public static string ComputeHash(string secretKey, string stringToHash)
        {
            string base64String;
            // The key is upper-cased first, so keys that differ only in case give the same
            // signature; the 64-byte hash becomes an 88-character Base64 string.
            var secretKeyBytes = Encoding.UTF8.GetBytes(secretKey.ToUpper());
            var messageBytes = Encoding.UTF8.GetBytes(stringToHash);
            using (var hmacSha512 = new HMACSHA512(secretKeyBytes))
            {
                var hash = hmacSha512.ComputeHash(messageBytes);

                base64String = Convert.ToBase64String(hash);
            }

            return base64String;
        }

        public static bool MessageHmacMatch(SecurityRequest model, string hmacIn, string secretKey)
        {
            var generatedHmac = GenerateHmac(secretKey, model.ToNameValueCollection());

            return FixedTimeEquals(generatedHmac, hmacIn);
        }

        private static bool FixedTimeEquals(string expected, string actual)
        {
            if (expected == null || actual == null)
            {
                return false;
            }

            // Differing lengths make diff non-zero, and the loop runs over the shorter length
            // without exiting early.
            var diff = expected.Length ^ actual.Length;
            for (var i = 0; i < expected.Length && i < actual.Length; i++)
            {
                diff |= expected[i] ^ actual[i];
            }

            return diff == 0;
        }

        public static string MakeRandomString()
        {
            // 72 characters: digits, both letter cases and ten symbols; 24 of them are drawn by
            // index.
            const string Chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz!@#$*/()-+";
            var rnd = new SecureRandom();
            var result = new StringBuilder();

            for (var i = 0; i < 24; i++)
            {
                var idx = rnd.Next(0, Chars.Length);
                result.Append(Chars[idx]);
            }

            return result.ToString();
        }
    }
}
