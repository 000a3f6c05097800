/*
 * Checks three helpers in Utility: integer parsing, substring search and JSON validation.
 */
namespace Torritix.Pla.P1.Common.Tests
{
    using System;

    using Xunit;

    public class UtilityTests
    {
        [Theory]
        [InlineData("42", 42)]
        [InlineData("4x", 0)]
        public void StringToIntGivesZeroForText(string value, int expected)
        {
            // Text that does not parse gives 0 instead of an exception.
            Assert.Equal(expected, Utility.StringToInt(value));
        }

        [Fact]
        public void AllIndexesOfFindsMatchesThatDoNotOverlap()
        {
            // Each search resumes after the previous match, so "aa" is found in "aaaaa" at 0 and 2
            // but not at 1 or 3. An empty pattern throws ArgumentException.
            Assert.Equal(new[] { 0, 2 }, Utility.AllIndexesOf("aaaaa", "aa"));
            Assert.Throws<ArgumentException>(() => Utility.AllIndexesOf("a", string.Empty));
        }

        [Theory]
        [InlineData("{\"a\":1}", true)]
        [InlineData("[1]", false)]
        [InlineData("{\"a\":", false)]
        public void ValidateJsonPassesOnlyAnObject(string json, bool expected)
        {
            // Only a complete JSON object passes; arrays and truncated text fail.
            Assert.Equal(expected, Utility.ValidateJson(json));
        }
    }
}
