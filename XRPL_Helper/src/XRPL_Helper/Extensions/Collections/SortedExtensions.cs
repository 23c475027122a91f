/*
 * Inserts an item into an already sorted list at its ordered place.
 */
using System.Collections.Generic;



namespace XRPL_Helper.Extensions.Collections;



public static class SortedExtensions

{

	public static void AddSorted<T>(this IList<T> list, T item, IComparer<T>? comparer = null)

	{

		comparer ??= Comparer<T>.Default;

		var i = 0;

		// Stops at the first element not less than item, so [1,3,5] takes a new 3 at index 1.
		while (i < list.Count && comparer.Compare(list[i], item) < 0)

			i++;



		list.Insert(i, item);

	}

}
