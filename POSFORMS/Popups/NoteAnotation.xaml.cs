/*
 * Shows an editable note in a popup bound to its own Anotation property; saving passes the text to
 * CallBack and closes, while closing discards it.
 */
using System;

using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using POS_FORMS.Models;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoteAnotation : PopupPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Called by onSave with a null sender and the current Anotation text as the argument.
        /// </summary>
        public EventHandler<object> CallBack;

        private string _anotation;
        public string Anotation
        {
            get
            {
                return _anotation;
            }
            set
            {
                _anotation = value;
                // Notifies bound controls so they show the new text.
                OnPropertyChanged("Anotation");
            }
        }

        public NoteAnotation(string anotacion)
        {
            InitializeComponent();

            Anotation = anotacion;

            // Binding to the page itself lets the XAML read and write Anotation directly.
            BindingContext = this;
        }

        private async void onClose(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }

        private async void onSave(object sender, EventArgs e)
        {
            CallBack?.Invoke(null, Anotation);
            // Cleared so a repeated save cannot invoke the handler a second time.
            CallBack = null;

            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
