using System.Collections;
using System.Collections.ObjectModel;

namespace zenteNix.ViewModels
{
    /// <summary>
    /// Row of BaseGroupListViewModel.Groups: a key and the items grouped under it.
    /// </summary>
    public interface IBaseGroupViewModel
    {
        object Key { get; set; }

        IEnumerable Items { set; }
    }

    /// <summary>
    /// One group of a grouped list: its key and its items.
    /// </summary>
    public class BaseGroupViewModel<TKey, TItem> : ObservableCollection<TItem>, IBaseGroupViewModel
    {
        public TKey Key { get; set; }

        object IBaseGroupViewModel.Key
        {
            get { return Key; }
            set { Key = (TKey)value; }
        }

        IEnumerable IBaseGroupViewModel.Items
        {
            set
            {
                foreach (TItem item in value)
                {
                    Add(item);
                }
            }
        }
    }
}
