/*
 * Shows stored log entries in a list and offers a command that clears them after the user
 * confirms. Each time the page appears, it reloads the entries from ManagerDB and rebinds the
 * list. A static property holds the page instance while it is visible: it is set on construction
 * and on appearing, and cleared on disappearing.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Config
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryPage : ContentPage
    {
        Command _onClearCommand;

        /// <summary>
        /// Null whenever the page is not showing, so callers must check for null before using it.
        /// </summary>
        public static HistoryPage window { get; private set; }

        public Command onClearCommand
        {
            get
            {
                // Creates the command on first read and returns that same instance on every later
                // read.
                return _onClearCommand ?? (_onClearCommand = new Command(() => onClear()));
            }
        }

        List<Logs> Items = new System.Collections.Generic.List<Logs>();
        public HistoryPage()
        {
            InitializeComponent();
            Data.ItemsSource = Items;
            BindingContext = this;
            window = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            Items = ManagerDB.LogsRead();
            Data.ItemsSource = Items;
            window = this;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            window = null;
        }

        private async void onClear()
        {
            var answer = await DisplayAlert("Confirmar", "¿Estas seguro que deseas limpiar el historial?", "Si", "No");

            if (answer)
            {
                ManagerDB.ClearLogs();
                Items = ManagerDB.LogsRead();
                // The list is rebound by reassigning ItemsSource because a plain List raises no
                // change notifications.
                Data.ItemsSource = Items;
            }
        }
    }
}
