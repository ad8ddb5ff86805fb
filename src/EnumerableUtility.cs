/*
 * Sequence helpers: a position lookup by predicate or by equality, and a lazy filter that keeps
 * distinct elements by key.
 */
using System;
using System.Collections.Generic;

public static class EnumerableUtility
{
	public static int IndexOf<T>(this IEnumerable<T> items, Func<T, bool> predicate) {
		if (items == null) {
			throw new ArgumentNullException("items");
		}
		if (predicate == null) {
			throw new ArgumentNullException("predicate");
		}

		// Counts the elements consumed and returns at the first match, so the index is zero-based.
		// It returns -1 when nothing matches.
		int retVal = 0;
		foreach (var item in items) {
			if (predicate(item)) {
				return retVal;
			}
			++retVal;
		}

		return -1;
	}

	public static int IndexOf<T>(this IEnumerable<T> items, T item) {
		return items.IndexOf(i => EqualityComparer<T>.Default.Equals(item, i));
	}

	public static IEnumerable<TSource> Distinct<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector) {
		var knownKeys = new HashSet<TKey>();
		// HashSet.Add returns false for a key it has already seen, so only the first element with
		// each key is yielded, in source order.
		foreach (var element in source)
			if (knownKeys.Add(keySelector(element)))
				yield return element;
	}

}
