using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace POS_FORMS
{
    /// <summary>
    /// A collection a list can reorder by drag and drop; OrderChanged follows every move.
    /// </summary>
    public class ObservableListCollection<T> : ObservableCollection<T>
    {
        public event EventHandler OrderChanged;

        public ObservableListCollection()
        {
        }

        public ObservableListCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            base.MoveItem(oldIndex, newIndex);
            OrderChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
