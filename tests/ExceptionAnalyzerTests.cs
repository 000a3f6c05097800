/*
 * Checks that ExceptionAnalyzer masks the value after each secret name in the message, in inner
 * exceptions and in the full text, while keeping the rest of that text and leaving the original
 * exception unchanged.
 */
namespace Torritix.Pla.P1.Common.Tests
{
    using System;

    using Xunit;

    public class ExceptionAnalyzerTests
    {
        [Theory]
        [InlineData("PlatinumAuthorizationKey: abc123", "PlatinumAuthorizationKey: *****")]
        [InlineData("platinumhmac=abc123;", "platinumhmac=*****;")]
        [InlineData("{\"SECRETKEY\":\"abc 123\",\"ApiKey\" : \"abc123\"}", "{\"SECRETKEY\":\"*****\",\"ApiKey\" : \"*****\"}")]
        public void MasksTheValueAfterEachSecretName(string message, string masked)
        {
            var original = new InvalidOperationException(message);

            var result = ExceptionAnalyzer.HideSensitiveData(original).ToString();

            // The masked ToString still begins with the original exception type and message.
            Assert.StartsWith("System.InvalidOperationException: " + masked, result);
            Assert.Equal(message, original.Message);
        }

        [Fact]
        public void KeepsInnerExceptionAndStackTrace()
        {
            Exception thrown;
            try
            {
                throw new InvalidOperationException("outer", new ArgumentException("ApiKey=abc123"));
            }
            catch (InvalidOperationException ex)
            {
                thrown = ex;
            }

            var result = ExceptionAnalyzer.HideSensitiveData(thrown).ToString();

            // The inner exception's text is masked too. The test method's name must still appear,
            // which shows the stack trace is kept.
            Assert.Contains("---> System.ArgumentException: ApiKey=*****", result);
            Assert.Contains(nameof(KeepsInnerExceptionAndStackTrace), result);
            Assert.Null(ExceptionAnalyzer.HideSensitiveData(null));
        }
    }
}
