/*
 * Reorders an observable list in place by a key, raising one Move notification per step instead of
 * rebuilding it. Both Sort overloads pass an ordered LINQ query over the current items to
 * ApplySort. ApplySort takes a snapshot of that order and moves items into their slots from front
 * to back. When a SynchronizationContext was given, each move is posted to it.
 */
using System;

using System.Collections.Generic;

using System.Collections.ObjectModel;

using System.ComponentModel;

using System.Linq;

using System.Threading;



namespace XRPL_Helper.Extensions.Collections;

public class SortableObservableCollection<T> : ObservableCollection<T>

{

   /// <summary>
   /// When null, every move runs at once on the calling thread.
   /// </summary>
   private readonly SynchronizationContext? _uiContext;

	

   public SortableObservableCollection(IEnumerable<T>? elements, SynchronizationContext? uiContext)

   {

       _uiContext = uiContext;



       if (elements is null)  return;

       foreach (var o in elements)

       {

			Add(o);

       }

   }



   public void Sort<TKey>(Func<T, TKey> keySelector, ListSortDirection direction)

   {

       // Any direction value other than the two named ones leaves the order unchanged.
       switch (direction)

       {

           case ListSortDirection.Ascending:

           {

               ApplySort(Items.OrderBy(keySelector));

               break;

           }

           case ListSortDirection.Descending:

           {

               ApplySort(Items.OrderByDescending(keySelector));

               break;

           }

       }

   }



   public void Sort<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer)

   {

       ApplySort(Items.OrderBy(keySelector, comparer));

   }



   private void ApplySort(IEnumerable<T> sortedItems, int counter = 0)

   {

       // The query reads Items, which Move changes, so it is materialized first. Example: [c,a,b]
       // sorted to [a,b,c] moves a from 1 to 0, then b from 2 to 1, and c stays at 2.
       var sortedItemsList = sortedItems.ToList();

       // Each item's target is its place in the snapshot, and it is looked up from there on, so
       // with duplicates a copy already placed before it is not moved again.
       var index = 0;

       if (_uiContext is not null)

       {

           foreach (var item in sortedItemsList)

           {

               var target = index++;
               _uiContext.Post(State =>

               {

                   try

					{

                       // If the list changed before this runs, the item may not be found and Move
                       // throws. The catch reruns the lazy query against the current items and
                       // gives up once counter exceeds 10.
                       Move(((List<T>)Items).IndexOf(item, target), target);



                   }

                   catch (Exception)

                   {

                       if (counter > 10)

                           return;



                       ApplySort(sortedItems, ++counter);

                  }

               }, null);

           }

       }

       else

       {

			foreach (var item in sortedItemsList)

            {

				Move(((List<T>)Items).IndexOf(item, index), index++);

            }

        }

   }

}
