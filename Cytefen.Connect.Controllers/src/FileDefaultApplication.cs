/*
 * Finds the program Windows associates with a file extension by calling the Shell function
 * AssocQueryString from Shlwapi.dll. Query is the public entry point. It skips empty input, asks
 * the private overload for the Executable string, and turns any exception into a logged error and
 * an empty result. The private overload uses the two-call pattern: it first asks only for the
 * needed buffer length, then allocates a StringBuilder of that size and fetches the text. At each
 * step it falls back to an AppId query with NoTruncate and RemapRunDll before throwing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using Cytefen.Connect.LoggerHelp;
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.Context;

namespace Cytefen.Connect.Controllers
{
    public class FileDefaultApplication
    {
        /// <summary>
        /// Bit flags passed straight to native code as the flags argument, so each member must keep
        /// its numeric value. InitByExeName and OpenByExeName are two names for the same bit, 0x2.
        /// </summary>
        [Flags]
        public enum AssocF
        {
            None = 0,

            InitNoRemapClsid = 0x1,
            InitByExeName = 0x2,
            OpenByExeName = 0x2,

            InitDefaultToStar = 0x4,
            InitDefaultToFolder = 0x8,
            NoUserSettings = 0x10,

            NoTruncate = 0x20,
            Verify = 0x40,
            RemapRunDll = 0x80,

            NoFixUps = 0x100,
            IgnoreBaseClass = 0x200,

            InitIgnoreUnknown = 0x400,
            InitFixedProgId = 0x800,
            IsProtocol = 0x1000,
            InitForFile = 0x2000,
        }

        /// <summary>
        /// Numbered from 1 upward, each member one above the last, so reordering or inserting a
        /// member changes the value native code receives. For example, Executable is 2 and AppId is
        /// 21.
        /// </summary>
        public enum AssocStr
        {
            Command = 1,
            Executable,
            FriendlyDocName,
            FriendlyAppName,
            NoOpen,
            ShellNewValue,
            DdeCommand,
            DdeIfExec,
            DdeApplication,
            DdeTopic,
            InfoTip,
            QuickTip,
            TileInfo,
            ContentType,
            DefaultIcon,
            ShellExtension,
            DropTarget,
            DelegateExecute,
            SupportedUriProtocols,
            ProgId,
            AppId,
            AppPublisher,
            AppIconReference,
            Max
        }

        /// <summary>
        /// CharSet.Unicode binds the wide-character form, so pcchOut counts UTF-16 characters. A
        /// null pszOut asks only for the length, which comes back through pcchOut.
        /// </summary>
        [DllImport(dllName: "Shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern uint AssocQueryString(
            AssocF flags,
            AssocStr str,
            string pszAssoc,
            string pszExtra,
            [Out] StringBuilder pszOut,
            ref uint pcchOut);

        private static readonly LoggerHelpSingleton Logger = LoggerHelpSingleton.Instance;

        public static string Query(string fileExtension)
        {

            Logger.LogInformation(message: $"[FileDefaultApplication][query] entered in method");
            try
            {
                if (!string.IsNullOrEmpty(value: fileExtension))
                {
                    // A successful lookup returns here, so the exit log below is written only for
                    // empty input or after an exception.
                    return AssocQueryString(association: AssocStr.Executable, extension: fileExtension);
                }
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Something went wrong in {file}", Logger.GetCallingMemberDetailsWithFilePath());
            }

            Logger.LogInformation(message: $"[FileDefaultApplication][query] method exited");
            return string.Empty;
        }

        private static string AssocQueryString(AssocStr association, string extension)
        {

            Logger.LogInformation(message: $"[FileDefaultApplication][AssocQueryString] entered in method");
            uint length = 0;

            // With pszOut null this call only reports the required length. The code treats a
            // return of 1 as that success and anything else as failure.
            uint ret = AssocQueryString(flags: AssocF.None, str: association, pszAssoc: extension, pszExtra: null, pszOut: null, pcchOut: ref length);

            if (ret != 1)
            {
                length = 0;
                ret = AssocQueryString(
                    flags: AssocF.NoTruncate | AssocF.RemapRunDll,
                    str: AssocStr.AppId,
                    pszAssoc: extension,
                    pszExtra: null,
                    pszOut: null,
                    pcchOut: ref length);
                if (ret != 1)
                {
                    throw new InvalidOperationException(message: "Could not determine associated string");
                }
            }

            // The length from the size query sets the buffer capacity. The same length goes back
            // in through pcchOut so the native call knows how many characters it may write.
            var sb = new StringBuilder(capacity: (int)length);
            ret = AssocQueryString(flags: AssocF.None, str: association, pszAssoc: extension, pszExtra: null, pszOut: sb, pcchOut: ref length);
            // Here 0 is the success code, unlike the size query above, so a failed fetch triggers
            // the same AppId fallback into the same buffer.
            if (ret != 0)
            {
                ret = AssocQueryString(
                    flags: AssocF.NoTruncate | AssocF.RemapRunDll,
                    str: AssocStr.AppId,
                    pszAssoc: extension,
                    pszExtra: null,
                    pszOut: sb,
                    pcchOut: ref length);
                if (ret != 0)
                {
                    throw new InvalidOperationException(message: "Could not determine associated string");
                }
            }

            Logger.LogInformation(message: $"[FileDefaultApplication][AssocQueryString] method exited");

            return sb.ToString();
        }
    }
}
