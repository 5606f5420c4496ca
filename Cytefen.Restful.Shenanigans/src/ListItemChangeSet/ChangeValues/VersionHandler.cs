/*
 * Wraps one item's version list so changes can be mapped to versions. The Take methods reserve
 * what they return, so no version is handed out by them twice; the Get methods only look and
 * ignore reservations. Lookups match Modified against change times, and list position determines
 * which version comes before another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Diagnostics;
using Cytefen.Restful.Shenanigans.Information.Item.Versions.Interfaces;
using JetBrains.Annotations;

namespace Cytefen.Restful.Shenanigans.ListItemChangeSet.ChangeValues
{
    internal class VersionHandler
    {
        public VersionHandler(IReadOnlyList<IItemVersionInformation> allVersions)
        {
            Guard.IsNotNull(allVersions, nameof(allVersions));
            
            // Copied into a List so that IndexOf is available to GetVersionBefore.
            _allVersions = allVersions.ToList();
        }

        private readonly List<IItemVersionInformation> _allVersions;
        private readonly ReservationList<IItemVersionInformation> _reservations = new();

        public bool HasVersions => _allVersions.Count > 0;
        
        [CanBeNull]
        public IItemVersionInformation TakeFirst()
        {
            if (!HasVersions)
            {
                return null;
            }

            var version = _allVersions.First();

            // Does not skip reserved entries: once the first version is reserved, this returns
            // null instead of moving on to the next one.
            return _reservations.TryReserve(version) ? version : null;
        }

        [CanBeNull]
        public IItemVersionInformation TakeByDate(DateTime date)
        {
            if (!HasVersions)
            {
                return null;
            }

            // Matches the timestamp exactly, so a version stamped even slightly differently is not
            // found. Among versions with equal times, the first unreserved one wins.
            var version = _allVersions.FirstOrDefault(v => v.Modified.Equals(date) && !_reservations.IsReserved(v));

            if (version == null)
            {
                return null;
            }

            return _reservations.TryReserve(version) ? version : null;
        }

        [CanBeNull]
        public IItemVersionInformation GetByCurrentOrBeforeDate(DateTime date)
        {
            // No reservation check and no HasVersions check are needed: on an empty list both
            // lookups return null.
            var version = _allVersions.FirstOrDefault(v => v.Modified.Equals(date));
            
            if (version != null)
            {
                return version;
            }

            // Takes the first listed version older than the date, which is not necessarily the
            // closest one.
            return _allVersions.FirstOrDefault(v => v.Modified < date);
        }

        [CanBeNull]
        public IItemVersionInformation GetVersionBefore(IItemVersionInformation version)
        {
            // Throws if the version is not in the list. At index 0 there is no predecessor, so the
            // result is null.
            var index = _allVersions.IndexOf(version);

            if (index < 0)
            {
                throw new Exception("Version not found");
            }
            
            return index == 0 ? null : _allVersions[index - 1];
        }

        [CanBeNull]
        public IItemVersionInformation GetFirst()
        {
            if (!HasVersions)
            {
                return null;
            }

            return _allVersions.First();
        }
    }
}
