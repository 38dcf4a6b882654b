/*
 * Wraps a caller-supplied dictionary and raises CollectionChanged after each add, remove or clear.
 * Key order, and whether the keys are sorted, come from that dictionary.
 */
using System;
using System.Collections.Generic;

public class ObservableSortedList<TKey, TValue>
{
	private readonly IDictionary<TKey, TValue> _collection;

	public int Count => _collection.Count;

	public event Action CollectionChanged;

	protected virtual void OnCollectionChanged()
	{
		this.CollectionChanged?.Invoke();
	}

	public ObservableSortedList(IDictionary<TKey, TValue> collection)
	{
		if (collection == null)
		{
			throw new ArgumentNullException("collection");
		}
		_collection = collection;
	}

	/// <summary>
	/// A duplicate key is ignored without an event, and its stored value stays as it was.
	/// </summary>
	public void AddOrIgnore(TKey key, TValue value = default(TValue))
	{
		if (!_collection.ContainsKey(key))
		{
			_collection.Add(key, value);
			OnCollectionChanged();
		}
	}

	public void Remove(TKey key)
	{
		if (_collection.Remove(key))
		{
			OnCollectionChanged();
		}
	}

	public void Clear()
	{
		// Raises the event even when the dictionary was already empty.
		_collection.Clear();
		OnCollectionChanged();
	}

	public override string ToString()
	{
		return string.Join(" ", _collection.Keys);
	}
}
