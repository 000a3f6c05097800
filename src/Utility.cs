/*
 * Small helpers: lenient integer parsing, finding every occurrence of a substring, and checking
 * that text parses as a JSON object.
 */
namespace Torritix.Pla.P1.Common
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json.Linq;
    using Newtonsoft.Json;

    public class Utility
    {
        public static int StringToInt(string value)
        {
            int number;

            // Null, non-numeric or out-of-range input gives 0: "42" gives 42, while "abc" and
            // "99999999999" give 0.
            if (!int.TryParse(value, out number))
            {
                number = 0;
            }

            return number;
        }

        public static List<int> AllIndexesOf(string str, string value)
        {
            if (String.IsNullOrEmpty(value))
                throw new ArgumentException("the string to find may not be empty", "value");
            List<int> indexes = new List<int>();
            // The search resumes past each match, so matches never overlap: "aaaa" with "aa" gives
            // 0 and 2.
            for (int index = 0; ; index += value.Length)
            {
                index = str.IndexOf(value, index);
                if (index == -1)
                    return indexes;
                indexes.Add(index);
            }
        }

        public static Boolean ValidateJson(String json)
        {
            Boolean result = false;
            try
            {
                // Only a JSON object passes; an array such as [1,2] makes JObject.Parse throw
                // JsonReaderException, a JsonException, so the result is false.
                JObject.Parse(json);
                result = true;
            }
            catch (JsonException)
            {
                result = false;
            }
            return result;
        }
    }
}
