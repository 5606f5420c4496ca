using System;
using System.IO;
using Cytefen.Connect.Azure.Base;
using Cytefen.Connect.Context;

namespace Cytefen.Connect.Controllers.Tests
{
    /// <summary>
    /// Signs in a test user on the shared context and points the controllers' per-user cache
    /// folder at a temporary folder, then starts the services (SignedInServices) for that user.
    /// </summary>
    internal static class UserCache
    {
        internal const string Email = "ann@contoso.com";
        internal const string CustomerId = "I0000042";

        static UserCache()
        {
            Configuration.UserAppDataFolder = Path.Combine(Path.GetTempPath(), "cytefen-controllers-tests-" + Guid.NewGuid().ToString("N"));
            CytefenConnectContext.Instance.UserEmailId = Email;
            CytefenConnectContext.Instance.CustomerId = CustomerId;
            SignedInServices.Start(Email, CustomerId);
        }

        /// <summary>Runs the start above once.</summary>
        internal static void Ensure()
        {
        }

        /// <summary>
        /// Writes a cache file where the controllers look for it (user folder + "\" + file name).
        /// </summary>
        internal static void Write(string fileNameTemplate, string content, string type = null)
        {
            var folder = Path.Combine(Configuration.UserAppDataFolder, Email);
            Directory.CreateDirectory(folder);
            var fileName = fileNameTemplate.Replace("{{customerId}}", CustomerId).Replace("{{type}}", type ?? string.Empty);
            File.WriteAllText(folder + "\\" + fileName, content);
        }
    }
}
