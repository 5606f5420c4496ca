/*
 * Lets many threads add to and read a list of non-null items, guarded by a reader-writer lock so
 * reads can overlap while an add runs alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JetBrains.Annotations;

namespace Cytefen.InParallel.Collections;

[PublicAPI]
public class ReadWriteLockingCollection<T>
{
	[NotNull]
	private readonly ReaderWriterLockSlim _lock = new();

	[NotNull]
	private readonly List<T> _list;

	public ReadWriteLockingCollection() : this(Enumerable.Empty<T>())
	{ }

	public ReadWriteLockingCollection(IEnumerable<T> items)
	{
		if(items is null)
			throw new ArgumentNullException(nameof(items));
		// Nulls are dropped here, whereas Add throws on null, so the list never holds one.
		items = items.Where(i => i is not null)!;
		this._list = new List<T>(items);
	}

	public void Add(T item)
	{
		if(item is null)
			throw new ArgumentNullException(nameof(item));
		this._lock.EnterWriteLock();
		try
		{
			this._list.Add(item);
		}
		finally
		{
			this._lock.ExitWriteLock();
		}
	}

	[NotNull]
	public IList<T> GetItems()
	{
		this._lock.EnterReadLock();
		try
		{
			// Copy taken under the read lock; callers never see the live list.
			return this._list.ToList();
		}
		finally
		{
			this._lock.ExitReadLock();
		}
	}
}
