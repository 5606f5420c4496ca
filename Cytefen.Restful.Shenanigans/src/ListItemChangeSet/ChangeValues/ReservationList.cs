/*
 * Set of claimed items. TryReserve claims an item once and refuses repeats, Release frees it, and
 * Reservations returns a copy in no guaranteed order. Matching uses HashSet's default equality for
 * T.
 */
using System.Collections.Generic;
using System.Linq;

namespace Cytefen.Restful.Shenanigans.ListItemChangeSet.ChangeValues
{
    internal class ReservationList<T>
    {
        private readonly HashSet<T> _reservations = new();

        public bool IsReserved(T item) => _reservations.Contains(item);

        public bool TryReserve(T item)
        {
            if (IsReserved(item))
            {
                return false;
            }

            _reservations.Add(item);
            return true;
        }

        public void Release(T item)
        {
            if (!IsReserved(item))
            {
                return;
            }

            _reservations.Remove(item);
        }

        /// <summary>
        /// Builds a new list on every read, so a copy already taken does not change when
        /// reservations change later.
        /// </summary>
        public IReadOnlyList<T> Reservations => _reservations.ToList();
    }
}
