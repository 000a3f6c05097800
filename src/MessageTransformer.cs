/*
 * Converts between JSON object text and flat lists of JsonFieldItem name/value pairs, and edits
 * such lists. MessageToFields, MessageToSecureFields and EventValueToFields parse a top-level
 * object into items and mark objects and arrays as nested. FieldsToMessage joins the items back
 * into object text through MakeJsonFragment. The string overload of FieldsUpdate chains
 * EventValueToFields, the list overload of FieldsUpdate and FieldsToMessage, while JsonAddUpdate
 * merges two objects directly as JObjects.
 */
using Torritix.Pla.P1.Common.Dto;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;

namespace Torritix.Pla.P1.Common
{
    public static class MessageTransformer
    {
        /// <summary>
        /// Fields whose text is empty or whitespace are dropped, unless the object has an isEvEmpty
        /// property whose text is exactly "yes". In that case they are kept with an empty,
        /// non-nested value. Example: {"a":"","isEvEmpty":"yes"} gives item a with an empty value
        /// and item isEvEmpty with the value yes.
        /// </summary>
        public static List<JsonFieldItem> MessageToFields(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                throw new ArgumentException("Json string to deserialize cannot be null", nameof(json));
            }

            var result = new List<JsonFieldItem>();
            var hasEvStr = string.Empty;
            var o = JObject.Parse(json);

            // Only the text "yes" counts. A JSON boolean true reads as "True" and does not.
            if (o["isEvEmpty"] != null)
            {
                hasEvStr = o.GetValue("isEvEmpty").ToString();
            }

            foreach (KeyValuePair<string, JToken> item in o)
            {
                // Nested objects and arrays become their indented JSON text and are marked
                // IsNested, so MakeJsonFragment writes them back without quotes.
                var jsonField = item.Value.ToString();
                if (!string.IsNullOrWhiteSpace(jsonField))
                {
                    var jsonItem = new JsonFieldItem
                    {
                        Name = item.Key,
                        Value = jsonField,
                        IsNested = item.Value is JContainer,
                    };

                    result.Add(jsonItem);
                }
                else if (hasEvStr == "yes")
                {
                    var jsonItem = new JsonFieldItem
                    {
                        Name = item.Key,
                        Value = string.Empty,
                    };

                    result.Add(jsonItem);
                }
            }
            return result;
        }

        /// <summary>
        /// This follows the same rules as MessageToFields, but the input arrives as a SecureString.
        /// The finally block disposes that SecureString, even when parsing or validation throws, so
        /// the caller cannot use it afterwards.
        /// </summary>
        public static List<JsonFieldItem> MessageToSecureFields(SecureString json)
        {
            try
            {
                if (json.Length < 1)
                {
                    throw new ArgumentException("Json string to deserialize cannot be null", nameof(json));
                }

                var result = new List<JsonFieldItem>();
                var hasEvStr = string.Empty;
                // NetworkCredential is used here to read the SecureString's plain text, and below
                // to build a SecureString for each field.
                NetworkCredential credential = new NetworkCredential("", json);
                var o = JObject.Parse(credential.Password);

                if (o["isEvEmpty"] != null)
                {
                    hasEvStr = o.GetValue("isEvEmpty").ToString();
                }

                foreach (KeyValuePair<string, JToken> item in o)
                {
                    NetworkCredential fieldCredential = new NetworkCredential("", item.Value.ToString());
                    SecureString jsonField = fieldCredential.SecurePassword;
                    // The test is on length, so a whitespace-only value is kept here, while
                    // MessageToFields drops it.
                    if (jsonField.Length > 0)
                    {
                        var jsonItem = new JsonFieldItem
                        {
                            Name = item.Key,
                            Value = new NetworkCredential("", jsonField).Password,
                            IsNested = item.Value is JContainer
                        };

                        result.Add(jsonItem);
                    }
                    else if (hasEvStr == "yes")
                    {
                        var jsonItem = new JsonFieldItem
                        {
                            Name = item.Key,
                            Value = string.Empty,
                        };

                        result.Add(jsonItem);
                    }
                    // The item already holds a plain copy of the value, so the per-field
                    // SecureString can be disposed on each pass.
                    jsonField.Dispose();
                }
                return result;
            }
            finally/* Handled SecureString obj to dispose */
            {
                json.Dispose();
            }
        }

        /// <summary>
        /// Unlike MessageToFields, this keeps every property, including empty ones, and ignores
        /// isEvEmpty.
        /// </summary>
        public static List<JsonFieldItem> EventValueToFields(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                throw new ArgumentException("Json string to deserialize cannot be null", nameof(json));
            }

            var result = new List<JsonFieldItem>();
            foreach (KeyValuePair<string, JToken> item in JObject.Parse(json))
            {
                var jsonItem = new JsonFieldItem
                {
                    Name = item.Key,
                    Value = item.Value.ToString(),
                    IsNested = item.Value is JContainer
                };
                result.Add(jsonItem);
            }
            return result;
        }

        /// <summary>
        /// Returns the value of the first item whose name matches exactly, letter case included, or
        /// an empty string when none matches.
        /// </summary>
        public static string ValueFromFields(List<JsonFieldItem> messageFields, string name)
        {
            if (messageFields == null)
            {
                throw new ArgumentException("List of Json field items cannot be null", nameof(messageFields));
            }

            var result = string.Empty;
            foreach (JsonFieldItem item in messageFields)
            {
                if (item.Name == name)
                {
                    result = item.Value;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// This does the same lookup on a query. FirstOrDefault may be run by the query's provider
        /// rather than in memory.
        /// </summary>
        public static string ValueFromFields(IQueryable<JsonFieldItem> messageFields, string name)
        {
            if (messageFields == null)
            {
                throw new ArgumentException("List of Json field items cannot be null", nameof(messageFields));
            }

            var result = string.Empty;
            var o = messageFields.FirstOrDefault(f => f.Name == name);
            if (o != null)
            {
                result = o.Value;
            }

            return result;
        }

        public static string FieldsToMessage(List<JsonFieldItem> messageFields)
        {
            if (messageFields == null)
            {
                throw new ArgumentException("List of JSON fields cannot be null", nameof(messageFields));
            }

            var sb = new StringBuilder();

            foreach (var item in messageFields)
            {
                sb.Append(JsonFieldItemHelper.MakeJsonFragment(item));
            }

            // The trimmed text ends in the last fragment's comma, which is dropped. An empty list
            // gives an empty string here and an empty object.
            var retStr = sb.ToString().Trim();
            // Example: items a=1 and b=2 give "\"a\" : \"1\", \"b\" : \"2\"," after trimming.
            // Dropping the comma and wrapping the text gives { "a" : "1", "b" : "2" }.
            retStr = retStr.Substring(0, Math.Max(retStr.Length - 1, 0));
            retStr = "{ " + retStr + " }";

            return retStr;
        }

        /// <summary>
        /// Names are compared ignoring case, and only the first match changes; its IsNested is
        /// overwritten too. When nothing matches, a new item is appended only if isUpdateOrAdd is
        /// true. Items are changed in place, so anyone holding them sees the new value.
        /// </summary>
        public static void FieldsUpdate(List<JsonFieldItem> messageFields, string name, string value, bool isNested = false, bool isUpdateOrAdd = true)
        {
            if (messageFields == null)
            {
                throw new ArgumentException("List of JSON fields cannot be null", nameof(messageFields));
            }

            var fieldUpdated = false;
            foreach (var item in messageFields)
            {
                if (item.Name.ToLowerInvariant() == name.ToLowerInvariant())
                {
                    item.Value = value;
                    item.IsNested = isNested;
                    fieldUpdated = true;
                    break;
                }
            }

            if (!fieldUpdated && isUpdateOrAdd)
            {
                var newItem = new JsonFieldItem { Name = name, Value = value, IsNested = isNested };
                messageFields.Add(newItem);
            }
        }

        /// <summary>
        /// Copies each top-level property of jsonFrom onto jsonTo. Properties with the same name
        /// are replaced whole, with no deep merge, and new ones are added at the end. A property
        /// that fails is traced as a warning and skipped. Example: {"a":1,"c":3} onto {"a":0,"b":2}
        /// gives {"a":1,"b":2,"c":3} in compact form.
        /// </summary>
        public static string JsonAddUpdate(string jsonFrom, string jsonTo)
        {
            if (string.IsNullOrEmpty(jsonFrom))
            {
                throw new ArgumentException("jsonFrom cannot be null", nameof(jsonFrom));
            }

            if (string.IsNullOrEmpty(jsonTo))
            {
                throw new ArgumentException("jsonTo cannot be null", nameof(jsonTo));
            }

            var fromObject = JObject.Parse(jsonFrom);
            var toObject = JObject.Parse(jsonTo);
            foreach (KeyValuePair<string, JToken> item in fromObject)
            {
                try
                {
                    var property = toObject.Property(item.Key);
                    if (property != null)
                    {
                        property.Value = item.Value;
                    }
                    else
                    {
                        toObject.Add(item.Key, item.Value);
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceWarning("JsonAddUpdate({0},{1}), Error: \n{2}",
                                                                          jsonFrom, jsonTo, ex.Message);
                }
            }

            return toObject.ToString(Formatting.None);
        }

        /// <summary>
        /// A missing field is added, because isUpdateOrAdd defaults to true. The output uses the
        /// spaced layout of FieldsToMessage, not the input's layout.
        /// </summary>
        public static string FieldsUpdate(string json, string name, string value)
        {
            if (json == null)
            {
                throw new ArgumentException("List of JSON fields cannot be null", nameof(json));
            }

            // Round trip through fields keeps blank values and writes nested values back as they
            // were; the updated field becomes a plain value.
            List<JsonFieldItem> messageFields = EventValueToFields(json);
            FieldsUpdate(messageFields, name, value);

            return FieldsToMessage(messageFields);
        }

        /// <summary>
        /// Returns a new list without the items whose name matches exactly. The input list is left
        /// unchanged, but the kept items are the same objects.
        /// </summary>
        public static List<JsonFieldItem> RemoveField(List<JsonFieldItem> messageFields, string name)
        {
            if (messageFields == null)
            {
                throw new ArgumentException("List of Json field items cannot be null", nameof(messageFields));
            }

            return messageFields.Where(item => item.Name != name).ToList();
        }
    }
}
