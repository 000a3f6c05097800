/*
 * Checks how MessageTransformer converts a JSON message into JsonFieldItem lists and back, reads
 * and edits fields, and edits JSON text directly. The expected values spell out the rules for
 * blank values, name case, escaping, nested values and ordering. Most comparisons flatten fields
 * to name=value strings with Pairs.
 */
namespace Torritix.Pla.P1.Common.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security;

    using Newtonsoft.Json.Linq;
    using Torritix.Pla.P1.Common.Dto;
    using Xunit;

    public class MessageTransformerTests
    {
        private static IEnumerable<string> Pairs(IEnumerable<JsonFieldItem> fields)
        {
            return fields.Select(f => f.Name + "=" + f.Value);
        }

        [Fact]
        public void MessageBecomesFields()
        {
            const string Json = "{\"id\":\"42\",\"note\":\"\",\"body\":{\"x\":1}}";
            // The same JSON is copied into a SecureString, so the secure path can be compared with
            // the plain one.
            var secureJson = new SecureString();
            foreach (var c in Json)
            {
                secureJson.AppendChar(c);
            }

            var fields = MessageTransformer.MessageToFields(Json);

            // The blank "note" is dropped. A nested value is stored as the object's own text, so
            // the expected value is built by concatenating a parsed JObject, which gives the same
            // formatting.
            Assert.Equal(new[] { "id=42", "body=" + JObject.Parse("{\"x\":1}") }, Pairs(fields));
            Assert.Equal(Pairs(fields), Pairs(MessageTransformer.MessageToSecureFields(secureJson)));
            // MessageToSecureFields disposes the SecureString it is given, so reading its length
            // afterwards throws.
            Assert.Throws<ObjectDisposedException>(() => secureJson.Length);
            // EventValueToFields keeps blank values such as "note", unlike MessageToFields.
            Assert.Equal(new[] { "id", "note", "body" }, MessageTransformer.EventValueToFields(Json).Select(f => f.Name));
        }

        /// <summary>
        /// Blank means empty or whitespace. Such fields are kept only when isEvEmpty is exactly
        /// "yes", and isEvEmpty itself is always kept as a field.
        /// </summary>
        [Theory]
        [InlineData("{\"a\":\"1\",\"b\":\"\"}", "a")]
        [InlineData("{\"a\":\"1\",\"b\":\" \",\"isEvEmpty\":\"no\"}", "a,isEvEmpty")]
        [InlineData("{\"a\":\"1\",\"b\":\"\",\"isEvEmpty\":\"yes\"}", "a,b,isEvEmpty")]
        public void BlankValuesStayOnlyWhenIsEvEmptyIsYes(string json, string names)
        {
            Assert.Equal(names, string.Join(",", MessageTransformer.MessageToFields(json).Select(f => f.Name)));
        }

        [Fact]
        public void EmptyMessageIsRefused()
        {
            Assert.Throws<ArgumentException>(() => MessageTransformer.MessageToFields(string.Empty));
            Assert.Throws<ArgumentException>(() => MessageTransformer.MessageToSecureFields(new SecureString()));
            Assert.Throws<ArgumentException>(() => MessageTransformer.EventValueToFields(string.Empty));
        }

        [Fact]
        public void FieldsBecomeMessage()
        {
            var fields = new List<JsonFieldItem>
            {
                new JsonFieldItem { Name = "text", Value = "say \"hi\"" },
                new JsonFieldItem { Name = "path", Value = @"\\srv\temp" },
                new JsonFieldItem { Name = "body", Value = "{\"x\":1}", IsNested = true },
            };

            // Parsing the result checks that quotes and backslashes were escaped and that the
            // nested value was inserted as JSON, not as a string.
            var message = JObject.Parse(MessageTransformer.FieldsToMessage(fields));

            Assert.Equal("say \"hi\"", (string)message["text"]);
            Assert.Equal(@"\\srv\temp", (string)message["path"]);
            Assert.Equal(1, (int)message["body"]["x"]);
            // Escaping works on the output text only; the input fields keep their values.
            Assert.Equal("say \"hi\"", fields[0].Value);
            Assert.Empty(JObject.Parse(MessageTransformer.FieldsToMessage(new List<JsonFieldItem>())));

            const string Json = "{\"b\":{\"x\":[1]},\"c\":[2]}";
            // A round trip from JSON to fields and back must keep nested objects and arrays equal.
            Assert.True(JToken.DeepEquals(JObject.Parse(Json), JObject.Parse(MessageTransformer.FieldsToMessage(MessageTransformer.MessageToFields(Json)))));
        }

        /// <summary>
        /// Each fragment ends with a comma and a space. Every backslash is doubled and every quote
        /// gets a backslash, for example a\\b"c becomes a\\\\b\"c. Nested values are written raw,
        /// without quotes.
        /// </summary>
        [Theory]
        [InlineData("plain", false, "\"n\" : \"plain\", ")]
        [InlineData("a\"b", false, "\"n\" : \"a\\\"b\", ")]
        [InlineData(@"a\d", false, @"""n"" : ""a\\d"", ")]
        [InlineData(@"a\\\d", false, @"""n"" : ""a\\\\\\d"", ")]
        [InlineData(@"a\\b""c", false, @"""n"" : ""a\\\\b\""c"", ")]
        [InlineData("{\"x\":1}", true, "\"n\" : {\"x\":1}, ")]
        public void FragmentEscapesBackslashesAndQuotes(string value, bool isNested, string fragment)
        {
            Assert.Equal(fragment, JsonFieldItemHelper.MakeJsonFragment(new JsonFieldItem { Name = "n", Value = value, IsNested = isNested }));
        }

        [Fact]
        public void ReadsAndEditsFields()
        {
            var fields = MessageTransformer.MessageToFields("{\"Id\":\"1\",\"status\":\"new\"}");

            // Lookup by name is case-sensitive, and a missing name gives an empty string. The list
            // and IQueryable overloads behave alike.
            Assert.Equal("1", MessageTransformer.ValueFromFields(fields, "Id"));
            Assert.Equal(string.Empty, MessageTransformer.ValueFromFields(fields, "id"));
            Assert.Equal("1", MessageTransformer.ValueFromFields(fields.AsQueryable(), "Id"));
            Assert.Equal(string.Empty, MessageTransformer.ValueFromFields(fields.AsQueryable(), "id"));

            // STATUS updates the stored field "status" and keeps its original name. The missing
            // "body" is appended at the end with IsNested set. With isUpdateOrAdd false, the
            // missing "skipped" is not added.
            MessageTransformer.FieldsUpdate(fields, "STATUS", "sent");
            MessageTransformer.FieldsUpdate(fields, "body", "{}", isNested: true);
            MessageTransformer.FieldsUpdate(fields, "skipped", "x", isUpdateOrAdd: false);
            Assert.Equal(new[] { "Id=1", "status=sent", "body={}" }, Pairs(fields));
            Assert.True(fields[2].IsNested);

            // RemoveField builds a new list, so the original still holds all 3 fields.
            var removed = MessageTransformer.RemoveField(fields, "status");
            Assert.Equal(new[] { "Id", "body" }, removed.Select(f => f.Name));
            Assert.Equal(3, fields.Count);
        }

        [Fact]
        public void EditsJsonText()
        {
            // The string overload matches "id" to "Id" ignoring case and keeps the nested and
            // blank values. A missing key such as "status" is added.
            var json = JObject.Parse(MessageTransformer.FieldsUpdate("{\"Id\":\"1\",\"body\":{\"x\":[1]},\"note\":\"\"}", "id", "2"));
            Assert.True(JToken.DeepEquals(JObject.Parse("{\"Id\":\"2\",\"body\":{\"x\":[1]},\"note\":\"\"}"), json));
            Assert.Equal("new", (string)JObject.Parse(MessageTransformer.FieldsUpdate("{\"Id\":\"1\"}", "status", "new"))["status"]);

            // The first JSON's values win and its extra keys are appended in jsonTo's key order.
            // Id becomes 2, x stays 0, and id is added separately because key matching here is
            // case-sensitive.
            Assert.Equal("{\"Id\":2,\"x\":0,\"id\":3}", MessageTransformer.JsonAddUpdate("{\"Id\":2,\"id\":3}", "{\"Id\":1,\"x\":0}"));
            // An empty second argument is reported under the parameter name jsonTo.
            var error = Assert.Throws<ArgumentException>(() => MessageTransformer.JsonAddUpdate("{}", string.Empty));
            Assert.Equal("jsonTo", error.ParamName);
            Assert.StartsWith("jsonTo", error.Message);
        }
    }
}
