using System;

namespace Cytefen.Restful.Shenanigans.Information.Changes.Objects
{
    /// <summary>
    /// A token that is increased every time a change takes place.
    /// </summary>
    internal class ChangeToken
    {
        /// <summary>
        /// Creates the token from the provided values.
        /// </summary>
        /// <param name="scope">The SP object type on which the change occurred.</param>
        /// <param name="resourceId">The Guid that uniquely identified the object on which the change occurred.</param>
        /// <param name="fromTime">The time of the change.</param>
        /// <param name="changeNumber">An index if multiple similar changes occurred at the same time.</param>
        /// <returns>The change token.</returns>
        public static string Create(ChangeScope scope, Guid resourceId, DateTime fromTime, int changeNumber)
        {
            // Ticks are taken in UTC so a local and a UTC time for the same instant give the same
            // token.
            long timeNumber = fromTime.ToUniversalTime().Ticks;

            // Fields follow a fixed order: version 1, numeric scope, resource id, ticks, change
            // number; GetChangeNumber reads the last field.
            string token = $"1;{(int)scope};{resourceId};{timeNumber};{changeNumber}";
            return token;
        }
    }
}
