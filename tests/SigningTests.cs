/*
 * Checks request signing: how HmacHelper builds the signed text and key, how a signature is
 * matched, when a request counts as valid, what random strings look like, and how PlaHttpHelper
 * reads the key and HMAC headers. One test recomputes the HMAC with HMACSHA512 directly, so the
 * exact signing rule is pinned down.
 */
namespace Torritix.Pla.P1.Common.Tests
{
    using System;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Net.Http;
    using System.Security.Cryptography;
    using System.Text;

    using Torritix.Pla.P1.Common.Dto;
    using Torritix.Pla.P1.Common.Security;
    using Xunit;

    public class SigningTests
    {
        [Fact]
        public void CallerSignsAndChecksARequest()
        {
            var request = new EndPointInfoRequest { Entropy = HmacHelper.MakeRandomString(), SerialNumber = "SN-1", GeoID = "geo" };
            // IsValidRequest is true only once Entropy, SerialNumber and GeoID are all filled in.
            Assert.True(request.IsValidRequest);

            var hmac = HmacHelper.GenerateHmac("secret", request.ToNameValueCollection());

            Assert.True(HmacHelper.MessageHmacMatch(request, hmac, "secret"));
        }

        [Fact]
        public void SignsSortedFieldsWithoutHmacUnderUpperCasedKey()
        {
            // The Hmac field is left out and the rest are sorted by name and joined with a
            // vertical bar. The key is upper-cased, so "secret" signs "Entropy=ab|SerialNumber=7"
            // with key "SECRET", and the result is Base64.
            var fields = new NameValueCollection { { "SerialNumber", "7" }, { "Hmac", "x" }, { "Entropy", "ab" } };
            using (var hmac = new HMACSHA512(Encoding.UTF8.GetBytes("SECRET")))
            {
                var expected = Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes("Entropy=ab|SerialNumber=7")));

                Assert.Equal(expected, HmacHelper.GenerateHmac("secret", fields));
            }
        }

        [Fact]
        public void MatchesOnlyTheRightHmac()
        {
            var request = new SecurityRequest { Entropy = "ab", SerialNumber = "7" };
            var hmac = HmacHelper.GenerateHmac("secret", request.ToNameValueCollection());

            // Key case does not matter because the key is upper-cased. A different key, a
            // shortened signature or a null signature all fail.
            Assert.True(HmacHelper.MessageHmacMatch(request, hmac, "SeCrEt"));
            Assert.False(HmacHelper.MessageHmacMatch(request, hmac, "other"));
            Assert.False(HmacHelper.MessageHmacMatch(request, hmac.Substring(1), "secret"));
            Assert.False(HmacHelper.MessageHmacMatch(request, null, "secret"));
        }

        [Theory]
        [InlineData(null, "7")]
        [InlineData(" ", "7")]
        [InlineData("ab", "")]
        public void RequestWithABlankFieldIsInvalid(string entropy, string serialNumber)
        {
            // A null, whitespace-only or empty field makes the request invalid.
            Assert.False(new SecurityRequest { Entropy = entropy, SerialNumber = serialNumber }.IsValidRequest);
        }

        [Fact]
        public void RandomStringHas24CharactersOfItsSet()
        {
            // Each of the 24 characters must come from this set, and two calls must give different
            // strings.
            const string Chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz!@#$*/()-+";
            var first = HmacHelper.MakeRandomString();

            Assert.Equal(24, first.Length);
            Assert.All(first, c => Assert.Contains(c, Chars));
            Assert.NotEqual(first, HmacHelper.MakeRandomString());
        }

        [Fact]
        public void ReadsTheFirstValueOfEachHeader()
        {
            var request = new HttpRequestMessage();
            // When a header has several values, the first one is read. The HMAC header is found
            // even under a lower-cased name.
            request.Headers.Add(PlaHttpHelper.AuthorizationHeaderName, new[] { "key-1", "key-2" });
            request.Headers.Add(PlaHttpHelper.HmacHeaderName.ToLowerInvariant(), "hmac-1");

            Assert.Equal("key-1", PlaHttpHelper.HeaderApiKey(request.Headers));
            Assert.Equal("hmac-1", PlaHttpHelper.HeaderHmac(request.Headers));
            // Missing headers, or a null header collection, give an empty string rather than an
            // exception.
            Assert.Equal(string.Empty, PlaHttpHelper.HeaderApiKey(new HttpRequestMessage().Headers));
            Assert.Equal(string.Empty, PlaHttpHelper.HeaderHmac(new HttpRequestMessage().Headers));
            Assert.Equal(string.Empty, PlaHttpHelper.HeaderApiKey(null));
            Assert.Equal(string.Empty, PlaHttpHelper.HeaderHmac(null));
        }
    }
}
