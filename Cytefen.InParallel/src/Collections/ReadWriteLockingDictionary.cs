/*
 * Maps keys to values for concurrent callers. Each lookup and each store takes the write side of
 * one reader-writer lock, so no two calls ever overlap. The constructor copies the given entries,
 * so later changes to the caller's dictionary are not seen here.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using JetBrains.Annotations;

namespace Cytefen.InParallel.Collections;

[PublicAPI]
public class ReadWriteLockingDictionary<TKey, TValue> where TKey : notnull
{
	[NotNull]
	private readonly Dictionary<TKey, TValue> _dictionary;

	[NotNull]
	private readonly ReaderWriterLockSlim _lock = new();

	public ReadWriteLockingDictionary() : this(null) { }

	public ReadWriteLockingDictionary(IDictionary<TKey, TValue>? dictionary)
	{
		// A null argument yields an empty map.
		dictionary = dictionary ?? new Dictionary<TKey, TValue>();
		this._dictionary = new Dictionary<TKey, TValue>(dictionary);
	}

	public TValue? GetValue(TKey key)
	{
		if(key is null)
			throw new ArgumentNullException(nameof(key));
		this._lock.EnterWriteLock();
		try
		{
			// A missing key returns default, such as 0 for int, so it cannot be told apart from a
			// stored default value.
			return this._dictionary.TryGetValue(key, out var value) ? value : default;
		}
		finally
		{
			this._lock.ExitWriteLock();
		}
	}

	public void SetValue(TKey key, TValue value)
	{
		if(key is null)
			throw new ArgumentNullException(nameof(key));
		this._lock.EnterWriteLock();
		try
		{
			this._dictionary[key] = value;
		}
		finally
		{
			this._lock.ExitWriteLock();
		}
	}
}
