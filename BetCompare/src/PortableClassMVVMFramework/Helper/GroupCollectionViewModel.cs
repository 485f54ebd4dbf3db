using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BetCompare.ViewModel;

namespace PortableClassMVVMFramework.Helper
{
	/// <summary>
	/// Items grouped by the value of one of their properties: groups in the order their names first
	/// appear, items in their order.
	/// </summary>
	public class GroupCollectionViewModel<T>
	{
		public GroupCollectionViewModel()
		{
			Groups = new ObservableCollection<GroupViewModel<T>>();
		}

		public GroupCollectionViewModel(IEnumerable<T> items, string propertyName) : this()
		{
			var property = typeof (T).GetProperty(propertyName);
			foreach (var item in items)
			{
				var groupName = (string) property.GetValue(item);
				var group = Groups.FirstOrDefault(g => g.GroupName == groupName);
				if (group == null)
				{
					group = new GroupViewModel<T>(groupName);
					Groups.Add(group);
				}
				group.Children.Add(item);
			}
		}

		public ObservableCollection<GroupViewModel<T>> Groups { get; private set; }
	}
}
