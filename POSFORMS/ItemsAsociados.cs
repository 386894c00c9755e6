/*
 * Stores one associated-item row in a sqlite-net table, with an id assigned on insert; owner_id
 * and item_id are plain ints, and no relationship between them is declared here. Only units raises
 * PropertyChanged, and the event name "units" matches the lowercase property, so bindings resolve
 * it.
 */
using System.ComponentModel;
using SQLite;

namespace POS_FORMS
{
    public class ItemsAsociados: INotifyPropertyChanged
    {
        private decimal _units;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler changed = PropertyChanged;
            if (changed != null)
            {
                changed(this, new PropertyChangedEventArgs(name));
            }
        }

        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public int owner_id { get; set; }
        public int item_id { get; set; }
        public string name { get; set; }
        public decimal units {
            get { return _units; }
            set
            {
                _units = value;
                OnPropertyChanged("units");
            }
        }

        public ItemsAsociados()
        {
        }
    }
}
