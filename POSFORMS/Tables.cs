/*
 * Stores one table row for sqlite-net with an auto-assigned id, a UserID, a Name, an Employee and
 * an Items string. Only Bussy notifies bindings when it is set; the other properties change
 * without notice.
 */
using System.ComponentModel;
using SQLite;

namespace POS_FORMS
{
    public class Tables : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing for Bussy; assigning it directly skips PropertyChanged.
        /// </summary>
        private bool _bussy;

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
        public int UserID { get; set; }
        public string Name { get; set; }
        public string Items { get; set; }
        public bool Bussy {
            get { return _bussy; }
            set
            {
                _bussy = value;
                OnPropertyChanged("Bussy");
            }
        }
        public string Employee { get; set; }

        public Tables()
        {
        }
    }
}
