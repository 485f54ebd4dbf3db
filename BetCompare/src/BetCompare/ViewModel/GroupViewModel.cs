/*
 * Wraps a named ObservableCollection of children so a grouped list control can bind to it through
 * IList and INotifyCollectionChanged. The name is exposed as Name, as Key and, upper-cased, as
 * KeyUpperCase. Reads through the indexer, Count and enumeration go straight to Children, while
 * most other IList members throw NotImplementedException. The KnownType attributes let the
 * data-contract serializer handle ChevalViewModel and MatchViewModel children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Zenbetia.MvvmFramework;

namespace BetCompare.ViewModel
{
	[KnownType(typeof (ChevalViewModel))]
	[KnownType(typeof (MatchViewModel))]
	[DataContract]
	public class GroupViewModel<T> : ViewModelBase, IList, INotifyCollectionChanged
	{
		private ObservableCollection<T> _children;

		public GroupViewModel()
		{
			Children = new ObservableCollection<T>();
		}

		public GroupViewModel(string groupName) : this()
		{
			GroupName = groupName;
		}

		[DataMember]
		public ObservableCollection<T> Children
		{
			get { return _children; }
			// Raises a change notification only when a different collection instance is assigned,
			// not when items inside it change.
			set
			{
				if (_children == value) return;
				_children = value;
				OnPropertyChanged("Children");
			}
		}

		[DataMember]
		public string GroupName { get; set; }

		public object Name
		{
			get { return GroupName; }
		}

		public object Key
		{
			get { return GroupName; }
		}

		public object KeyUpperCase
		{
			// Throws when GroupName is null.
			get { return GroupName.ToUpper(); }
		}

		public string SportName
		{
			get
			{
				// Returns "" when Children is empty, or when the first child is not a
				// MatchViewModel, because the as cast then yields null.
				try
				{
					var match = Children[0] as MatchViewModel;
					return match.SportName;
				}
				catch
				{
					return "";
				}
			}
		}

		#region Implementation

		public int Add(object value)
		{
			throw new NotImplementedException();
		}

		public void Clear()
		{
			throw new NotImplementedException();
		}

		public bool Contains(object value)
		{
			throw new NotImplementedException();
		}

		public int IndexOf(object value)
		{
			// Returns 0 for any value, whether or not that value is in Children.
			return 0;
		}

		public void Insert(int index, object value)
		{
			throw new NotImplementedException();
		}

		public bool IsFixedSize
		{
			get { throw new NotImplementedException(); }
		}

		public bool IsReadOnly
		{
			get { throw new NotImplementedException(); }
		}

		public void Remove(object value)
		{
			throw new NotImplementedException();
		}

		public void RemoveAt(int index)
		{
			throw new NotImplementedException();
		}

		public object this[int index]
		{
			get { return Children[index]; }
			// The cast throws InvalidCastException if value is not a T.
			set { Children[index] = (T) value; }
		}

		public void CopyTo(Array array, int index)
		{
			throw new NotImplementedException();
		}

		public int Count
		{
			get { return Children.Count; }
		}

		public bool IsSynchronized
		{
			get { throw new NotImplementedException(); }
		}

		public object SyncRoot
		{
			get { throw new NotImplementedException(); }
		}

		public IEnumerator GetEnumerator()
		{
			return Children.GetEnumerator();
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		#endregion
	}
}
