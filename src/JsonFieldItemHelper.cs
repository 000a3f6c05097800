using Torritix.Pla.P1.Common.Dto;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Torritix.Pla.P1.Common
{
    /// <summary>
    /// Class to help build JSON text from JSON field items.
    /// </summary>
    public class JsonFieldItemHelper
    {
        /// <summary>
        /// Quote character
        /// </summary>
        private const char Quote = '"';

        /// <summary>
        /// Takes a valid JSON object and builds a String that can be joined together to form a JSON Object or List
        /// </summary>
        /// <param name="item">The JsonFieldItem item to be converted to a String representing a JSON object</param>
        /// <returns>A json string</returns>
        /// <exception cref="ArgumentException">Thrown when item is null</exception>
        public static string MakeJsonFragment(JsonFieldItem item)
        {
            if (item == null)
            {
                throw new ArgumentException("JSON field item cannot be null", nameof(item));
            }
            var jsonObject = new System.Text.StringBuilder();
            // Build the field name
            jsonObject.Append(Quote);
            jsonObject.Append(item.Name);
            jsonObject.Append(Quote);
            jsonObject.Append(" : ");

            // Add the start quote for the value if the item is not nested
            if (!item.IsNested)
            {
                jsonObject.Append(Quote);
            }

            bool isValidJson = false;
            // The whole item is wrapped as a one-field object only to test whether a nested value
            // already forms valid JSON; a plain value is always escaped below. The escaping works
            // on a copy, so the caller's item keeps its value.
            string value = item.Value;
            int offset = 0;

            try
            {
                isValidJson = item.IsNested && Utility.ValidateJson(BuildJson(item));
            }
            catch (Newtonsoft.Json.JsonException)
            {
                isValidJson = false;
            }

            /* To check whether Json string contains any special character 'Backslash(\\)' or 'Double-Quotes(")'  */
            if (!isValidJson)
            {
                // Each backslash gets another in front, so "a\b" becomes "a\\b" and "a\\b" becomes
                // "a\\\\b".
                value = value.Replace("\\", "\\\\");

                // Quote indices are taken after the backslash pass, so they match the value as it
                // is now; each quote gets a backslash in front, including one that was already
                // escaped.
                if (value.Contains("\""))
                {
                    // Escape the Double-Quotes('"') from the Message
                    List<int> quoteIndices = Utility.AllIndexesOf(value, "\"");

                    foreach (int quoteIndex in quoteIndices)
                    {
                        // Each earlier insert shifts later positions right by one, so the n-th quote
                        // lands at its original index plus n.
                        value = value.Insert(quoteIndex + offset, "\\");
                        offset++;
                    }
                }
            }

            // Add value 
            jsonObject.Append(value);

            // Add the end quote if the value if the item is not nested
            if (!item.IsNested)
            {
                jsonObject.Append(Quote);
            }

            // Build the rest of the message to form a whole field item
            jsonObject.Append(", ");

            return jsonObject.ToString();
        }

        /// <summary>
        /// Converts a JSON field item into a valid JSON object
        /// </summary>
        /// <param name="item">The JsonFieldItem item to be converted to a String representing a JSON object</param>
        /// <returns>JSON string</returns>
        /// <exception cref="ArgumentException">Thrown when item is null</exception>
        public static string BuildJson(JsonFieldItem item)
        {
            if (item == null)
            {
                throw new ArgumentException("JSON field item cannot be null", nameof(item));
            }
            var jsonObject = new System.Text.StringBuilder();
            // Build the field name
            jsonObject.Append(Quote);
            jsonObject.Append(item.Name);
            jsonObject.Append(Quote);
            jsonObject.Append(" : ");

            // Add the start quote for the value if the value if the item is not nested
            if (!item.IsNested)
            {
                jsonObject.Append(Quote);
            }

            // Set and add the value 
            jsonObject.Append(item.Value);

            // Add the end quote if the value if the item is not nested
            if (!item.IsNested)
            {
                jsonObject.Append(Quote);
            }

            // Nested values are written without quotes, so they must already be valid JSON text
            // such as an object or array.
            return "{" + jsonObject.ToString() + "}";
        }
    }
}
