/*
 * Checks the shape of email addresses and pulls out the domain part.
 * ExtractDomainsFromEmailAddresses runs each address through ExtractDomainFromEmailAddress, which
 * returns null for any address IsValidEmailAddress rejects. Those nulls are dropped and duplicates
 * are removed using case-sensitive comparison. Null or empty input gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cytefen.Connect.Lormenex.Tools
{
    public static class EmailHelpers
    {
        public static IReadOnlyList<string> ExtractDomainsFromEmailAddresses(params string[] emailAddresses)
        {
            if (emailAddresses == null || emailAddresses.Any() == false)
            {
                return Array.Empty<string>();
            }

            return emailAddresses
                .Select(ExtractDomainFromEmailAddress)
                .Where(d => string.IsNullOrWhiteSpace(d) == false)
                .Distinct()
                .ToList();
        }

        public static bool IsValidEmailAddress(string emailAddress)
        {
            // Validity flagging should be done on a higher level.

            if (string.IsNullOrWhiteSpace(emailAddress))
            {
                return false;
            }

            if (emailAddress.Count(c => c == '@') != 1)
            {
                return false;
            }

            var indexOfAtMark = emailAddress.IndexOf('@');
            if (emailAddress.Substring(indexOfAtMark).Contains('.') == false)
            {
                return false;
            }

            return true;
        }

        public static string ExtractDomainFromEmailAddress(string emailAddress)
        {
            if (IsValidEmailAddress(emailAddress) == false)
            {
                return null;
            }

            emailAddress = emailAddress.Trim();

            var indexOfAtMark = emailAddress.IndexOf('@');
            return emailAddress.Substring(indexOfAtMark + 1);
        }
    }
}
