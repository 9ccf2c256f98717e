/*
 * Adds debug logging extensions to ILog, plus a helper that pulls a name out of angle brackets.
 * The object overload serializes its data to JSON while ignoring reference loops, then prefixes
 * the caller member, file name and line. It passes that text to the string overload, which writes
 * through log.Info only while the static DebugMode flag is true.
 */
using Newtonsoft.Json;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace Brarovo.Front.Api.TremolCashRegister.Helpers
{
    internal static class PluginHelpers
    {
        /// <summary>
        /// This flag is static, mutable and starts true, so debug output stays on until some code
        /// sets it to false.
        /// </summary>
        internal static bool DebugMode = true;

        private static readonly JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        internal static void Debug(this ILog log, object data, [CallerMemberName] string ClassName = "",
            [CallerLineNumber] long LineNumber = 0, [CallerFilePath] string filename = "")
        {
            // Serialization runs before the DebugMode check, so it costs time even when debug
            // output is off.
            var message = JsonConvert.SerializeObject(data, jsonSerializerSettings);

            Debug(log, string.Format("{0} (file:{1} , line {2}) ::\n{3}",
                ClassName,
                Path.GetFileName(filename),
                LineNumber,
                message
            ));
        }

        internal static void Debug(this ILog log, string text)
        {
            if (DebugMode)
            {
                log.Info("(DEBUG) " + text);
            }
        }

        private static string Pattern => @"<(.*?)>";

        internal static string GetMethodName(this string funcName)
        {
            string result = funcName;

            // The lazy pattern takes the text inside the first pair of angle brackets, so
            // "<Open>b" gives "Open"; with no match, the input is returned unchanged.
            Match m = Regex.Match(result, Pattern);
            if (m.Success)
            {
                result = m.Groups[1].Value;
            }

            return result;
        }
    }
}
