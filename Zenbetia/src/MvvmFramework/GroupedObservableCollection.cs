/*
 * Observable list doubling as a LINQ grouping whose string Key is settable.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace MvvmFramework
{
    public class GroupedObservableCollection<T> : ObservableCollection<T>, IGrouping<string, T>
    {
        public string Key { get; set; }
    }
}
