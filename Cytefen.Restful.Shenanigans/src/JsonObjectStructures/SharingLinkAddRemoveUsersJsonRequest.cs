/*
 * Builds a nested request body for changing who a sharing link applies to. The top-level object
 * carries the settings, a people-picker input string and optional email data. The settings hold
 * the link kind, role, expiry, share id and the invitees to remove. All members are internal, and
 * JsonProperty is what makes Newtonsoft include them. Their lower-case names are written out
 * unchanged as the JSON keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Cytefen.Restful.Shenanigans.JsonObjectStructures
{
    internal class SharingLinkAddRemoveUsersJsonRequest
    {
        [JsonProperty]
        internal bool createLink { get; set; }

        [JsonProperty]
        internal SharingLinkAddRemoveUsersJsonSettings settings { get; set; }

        [JsonProperty]
        internal string peoplePickerInput { get; set; }

        [JsonProperty]
        internal SharingLinkAddRemoveUsersJsonEmailData emailData { get; set; }
    }

    internal class SharingLinkAddRemoveUsersJsonSettings
    {
        [JsonProperty]
        internal int linkKind { get; set; }

        /// <summary>
        /// Nullable, so an unset expiration is sent as a JSON null under Newtonsoft's default null
        /// handling.
        /// </summary>
        [JsonProperty]
        internal System.DateTime? expiration { get; set; }

        [JsonProperty]
        internal int role { get; set; }

        [JsonProperty]
        internal bool restrictShareMembership { get; set; }

        [JsonProperty]
        internal string shareId { get; set; }

        [JsonProperty]
        internal SharingLinkAddRemoveUsersJsonInviteeCollection inviteesToRemove { get; set; }
    }

    /// <summary>
    /// Wraps the invitees in a "results" array instead of sending a bare array.
    /// </summary>
    internal class SharingLinkAddRemoveUsersJsonInviteeCollection
    {
        [JsonProperty]
        internal List<SharingLinkAddRemoveUsersJsonInvitee> results { get; set; }
    }

    internal class SharingLinkAddRemoveUsersJsonInvitee
    {
        [JsonProperty]
        internal int id { get; set; }

        [JsonProperty]
        internal string loginName { get; set; }

        [JsonProperty]
        internal string name { get; set; }

        [JsonProperty]
        internal bool isExternal { get; set; }

        [JsonProperty]
        internal int principalType { get; set; }

        [JsonProperty]
        internal string email { get; set; }
    }

    internal class SharingLinkAddRemoveUsersJsonEmailData
    {
        [JsonProperty]
        internal string body { get; set; }
    }
}
