using System.IO;
using System.Runtime.CompilerServices;

namespace Cytefen.Connect.LoggerHelp
{
    /// <summary>
    /// Where a log line comes from, for messages built as text.
    /// </summary>
    public static class GetCallerName
    {
        /// <summary>
        /// "Member (File.cs:line)" of the caller.
        /// </summary>
        public static string MemberFileAndLine([CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            return $"{memberName} ({Path.GetFileName(sourceFilePath)}:{sourceLineNumber})";
        }
    }
}
