/*
 * A bindable settings row with an icon, title, optional switch and command; only Checked raises
 * PropertyChanged, so bound views miss later changes to other properties.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace POS_FORMS.Models
{
    public class ItemConfig : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private bool _checked;
        public int ID { get; set; }
        public ImageSource Icon { get; set; }
        public string Title { get; set; }
        public bool useSwitch { get; set; }
        public ICommand command { get; set; }

        public bool Checked
        {
            get => _checked; set
            {
                _checked = value;
                OnPropertyChanged("Checked");
            }
        }

        protected void OnPropertyChanged(string name)
        {
            // The local copy keeps a concurrent unsubscribe from nulling the handler between check
            // and call.
            var handler = PropertyChanged;
            handler?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
    }
}
