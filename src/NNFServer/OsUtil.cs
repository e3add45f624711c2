/*
 * Turns a line typed by the operator into a command and its arguments. ParseCommand and
 * ParseParams both split the line on spaces and tabs and drop empty pieces, so extra whitespace
 * does no harm. The first word is looked up, ignoring case, in a fixed table, and the remaining
 * words are the parameters.
 */
using System.Collections.Generic;
using System.Linq;

namespace NNFServer
{
    /// <summary>
    /// Parses the operator's menu commands.
    /// </summary>
    internal class OsUtil
    {
        internal enum OsCmd
        {
            /// <summary>
            /// The default value, returned for an empty, null or unknown line. No word maps to it.
            /// </summary>
            OS_UNDEFINED,
            OS_CONNECT,
            OS_DISCONNECT,
            OS_SIGNIN,
            OS_DATA,
            OS_CLOGOUT,
            OS_STATUS,
            OS_QUEUE,
            OS_THREAD,
            OS_STATIC,
            OS_RECOVERY,
            OS_CANCEL_ALL,
            OS_HELP,
            OS_EXIT
        }

        /// <summary>
        /// Keys are lower case because ParseCommand lowers the word before the lookup. The word
        /// "cancel" gives OS_CANCEL_ALL.
        /// </summary>
        private static readonly Dictionary<string, OsCmd> Commands = new Dictionary<string, OsCmd>
        {
            { "connect", OsCmd.OS_CONNECT },
            { "disconnect", OsCmd.OS_DISCONNECT },
            { "signin", OsCmd.OS_SIGNIN },
            { "data", OsCmd.OS_DATA },
            { "clogout", OsCmd.OS_CLOGOUT },
            { "status", OsCmd.OS_STATUS },
            { "queue", OsCmd.OS_QUEUE },
            { "thread", OsCmd.OS_THREAD },
            { "static", OsCmd.OS_STATIC },
            { "recovery", OsCmd.OS_RECOVERY },
            { "cancel", OsCmd.OS_CANCEL_ALL },
            { "help", OsCmd.OS_HELP },
            { "exit", OsCmd.OS_EXIT }
        };

        /// <summary>
        /// The first word of the line, in any case, names the command.
        /// </summary>
        internal OsCmd ParseCommand(string line)
        {
            OsCmd cmd;
            var words = Split(line);
            // For "  STATUS\tnow" the words are [STATUS, now]. STATUS lowers to status, so the
            // result is OS_STATUS.
            return words.Count > 0 && Commands.TryGetValue(words[0].ToLowerInvariant(), out cmd) ? cmd : OsCmd.OS_UNDEFINED;
        }

        /// <summary>
        /// The words after the command, e.g. "connect 127.0.0.1 9601" gives [127.0.0.1, 9601].
        /// </summary>
        internal static List<string> ParseParams(string line)
        {
            return Split(line).Skip(1).ToList();
        }

        private static List<string> Split(string line)
        {
            // A null line is treated as empty, so neither parser throws on it.
            return (line ?? "").Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries).ToList();
        }
    }
}
