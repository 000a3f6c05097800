/*
 * Checks how MessageClientConfiguration normalizes and validates what a caller sets, and how the
 * batch options singleton and endpoint expiry behave. Several tests set one property and read it
 * back, because the getters and setters reshape values. Tests that use PlatinumBatchOptions clear
 * its static instance first, so results do not depend on test order.
 */
namespace Torritix.Pla.P1.Common.Tests
{
    using System;

    using Torritix.Pla.P1.Common.Dto;
    using Xunit;

    public class ConfigurationTests
    {
        /// <summary>
        /// Sets exactly the five values that IsValidConfiguration needs, so each case in
        /// ConfigurationNeedsAllFiveValues can spoil one of them.
        /// </summary>
        private static MessageClientConfiguration ValidConfiguration()
        {
            return new MessageClientConfiguration
            {
                ApiKey = "key",
                SecretKey = "secret",
                WebSvcEndPoint = "https://localhost/api",
                ApplicationVersion = "1.0",
                FolderPath = "/tmp",
            };
        }

        [Fact]
        public void CallerSetsUpTheClient()
        {
            var configuration = ValidConfiguration();
            configuration.UserProxy = new ProxySettings();
            configuration.SDKLogConfig = new SDKLogConfiguration { LogLevel = SDKLogLevel.Error };
            // GetInstance keeps whichever instance reached it first. Without this reset, an
            // instance left by another test would be returned, and BatchSize would not be 10.
            PlatinumBatchOptions._instance = null;
            configuration.BatchOptions = PlatinumBatchOptions.GetInstance(new PlatinumBatchOptions { BatchSize = 10 });

            Assert.True(configuration.IsValidConfiguration);
            Assert.Equal("https://localhost/api/", configuration.WebSvcEndPoint);
            // Timeout is never set, so it reads as the default, the same as a value of zero.
            Assert.Equal(MessageClientConfiguration.TimeOut_Default, configuration.Timeout);
            Assert.Equal(10, configuration.BatchOptions.BatchSize);
            // BatchSendIntervalInSeconds is not set on the instance passed in, so 180 is its
            // default value.
            Assert.Equal(180, configuration.BatchOptions.BatchSendIntervalInSeconds);
        }

        [Theory]
        [InlineData("https://localhost/api", "https://localhost/api/")]
        [InlineData("https://localhost/api/", "https://localhost/api/")]
        [InlineData(" ", " ")]
        public void EndpointGainsOneTrailingSlash(string endpoint, string expected)
        {
            var configuration = new MessageClientConfiguration { WebSvcEndPoint = endpoint };

            // The endpoint is read twice to show that reading does not add a second slash. A
            // whitespace-only value comes back unchanged, with no slash added.
            Assert.Equal(expected, configuration.WebSvcEndPoint);
            Assert.Equal(expected, configuration.WebSvcEndPoint);
        }

        [Theory]
        [InlineData(0, MessageClientConfiguration.TimeOut_Default)]
        [InlineData(-5, MessageClientConfiguration.TimeOut_Default)]
        [InlineData(12, 12)]
        public void TimeoutOfZeroOrLessReadsAsDefault(int timeout, int expected)
        {
            // For example, -5 reads back as TimeOut_Default, while 12 is kept as it is.
            Assert.Equal(expected, new MessageClientConfiguration { Timeout = timeout }.Timeout);
        }

        /// <summary>
        /// ApiKey, WebSvcEndPoint and SecretKey are rejected when null or whitespace.
        /// ApplicationVersion and FolderPath are rejected only when empty, so a single space still
        /// passes.
        /// </summary>
        [Theory]
        [InlineData("ApiKey", null, false)]
        [InlineData("ApiKey", " ", false)]
        [InlineData("WebSvcEndPoint", null, false)]
        [InlineData("WebSvcEndPoint", " ", false)]
        [InlineData("SecretKey", null, false)]
        [InlineData("SecretKey", " ", false)]
        [InlineData("ApplicationVersion", "", false)]
        [InlineData("ApplicationVersion", " ", true)]
        [InlineData("FolderPath", "", false)]
        [InlineData("FolderPath", " ", true)]
        public void ConfigurationNeedsAllFiveValues(string property, string value, bool expected)
        {
            var configuration = ValidConfiguration();
            // The property is looked up by its name as a string. Renaming a property makes
            // GetProperty return null, and the test then fails with a null reference.
            typeof(MessageClientConfiguration).GetProperty(property).SetValue(configuration, value);

            Assert.Equal(expected, configuration.IsValidConfiguration);
        }

        [Fact]
        public void BatchOptionsKeepTheFirstInstance()
        {
            PlatinumBatchOptions._instance = null;
            var first = new PlatinumBatchOptions();

            Assert.Same(first, PlatinumBatchOptions.GetInstance(first));
            // A second call with a different instance still returns the first one.
            Assert.Same(first, PlatinumBatchOptions.GetInstance(new PlatinumBatchOptions()));
        }

        [Theory]
        [InlineData(-1, true)]
        [InlineData(60, false)]
        [InlineData(null, true)]
        public void EndPointInfoExpiresAtExpiresUtc(int? minutesFromNow, bool expected)
        {
            var info = new EndPointInfo();
            if (minutesFromNow.HasValue)
            {
                info.ExpiresUtc = DateTime.UtcNow.AddMinutes(minutesFromNow.Value);
            }

            // HasExpired is true when ExpiresUtc lies in the past or was never set, and false when
            // it is an hour ahead.
            Assert.Equal(expected, info.HasExpired);
        }
    }
}
