/*
 * Static helpers for formatting messages without throwing, building a site's one-line address,
 * URL-encoding, joining values with a separator, and turning text into a readable stream; they
 * share no state.
 */
using System;
using System.Net;
using System.Text;
using System.IO;
using Torvotor.Core.DataAccess.Model;
using Torvotor.Common.Logging;

namespace Torvotor.App.Android.Helpers
{
    public static class StringHelper
    {
        public static string SecureFormat(string message, params object[] args) {
            var strFormatted = message;
            try{
                strFormatted = string.Format(message, args);
            }catch(Exception){
                // On a bad format, such as an index beyond args, the unformatted message is logged
                // and returned.
                ApplicationLogging.LogError("Error formatting the message : " + message);
            }
            return strFormatted;
        }

        public static string GetCompleteAddress(this Site site)
        {
            var sb = new StringBuilder(site.Address);
            if (!string.IsNullOrEmpty(site.ZipCode))
            {
                // Address "1 Main St", zip "75001", city "Paris" gives "1 Main St. 75001, Paris";
                // an empty part is skipped with its separator.
                sb.AppendFormat(". {0}", site.ZipCode);
            }

            if (!string.IsNullOrEmpty(site.City))
            {
                sb.AppendFormat(", {0}", site.City);
            }

            return sb.ToString();
        }

        public static string UrlEncode(this string param)
        {
            return WebUtility.UrlEncode(param);
        }

        public static string ApplyStringWithSeparator(this string result, string value, string separator = ", ")
        {
            // Joining "" with "a" gives "a", then "a" with "b" gives "a, b".
            if (!string.IsNullOrEmpty(result))
            {
                result += separator;
            }
            result += value;
            return result;
        }

        public static Stream GenerateStream(this string s)
        {
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            // Flush moves the text into the stream, and rewinding lets callers read from the
            // start.
            stream.Position = 0;
            return stream;
        }
    }
}
