/*
 * Queries view-model collections for items whose IsSelected is true, and adds items while
 * subscribing a caller-supplied handler to each item's PropertyChanged. AddRange sends every item
 * through the single-item Add, so both paths subscribe before inserting.
 */
using MvvmFramework;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Zenbetia.MvvmFramework
{
    public static class ViewModelBaseExtensions
    {
        public static IEnumerable<T> AllSelected<T>(this IEnumerable<T> collection) where T :ViewModelBase
        {
            return collection.Where(item => item.IsSelected == true);
        }

        public static Boolean HasSelected<T>(this IEnumerable<T> collection) where T : ViewModelBase
        {
            // Stops scanning at the first selected item instead of walking the whole collection.
            return collection.FirstOrDefault(item => item.IsSelected == true) != null;
        }

        public static void Add<T>(this ICollection<T> collection, T item, PropertyChangedEventHandler propertyChangedEvent) where T : ViewModelBase
        {
            // Subscribes before inserting, so the handler is already attached when the collection
            // receives the item.
            item.PropertyChanged += propertyChangedEvent;
            collection.Add(item);
        }

        public static void AddRange<T>(this ICollection<T> collection,IEnumerable<T> items, PropertyChangedEventHandler propertyChangedEvent) where T : ViewModelBase
        {
            foreach (var item in items)
            {
                collection.Add(item, propertyChangedEvent);
            }
        }
    }
}
