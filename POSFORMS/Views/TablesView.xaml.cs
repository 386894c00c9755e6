/*
 * Shows the stored tables in a list, opens a SellPage for a tapped table, and lets the user append
 * a table or remove the last one after confirming. The constructor wires the list's tap and
 * pull-to-refresh events and loads Items from ManagerDB. The add and delete commands call
 * ManagerDB first and change Items only when that call returns true, so the list follows the
 * store. BindingContext is the page itself, so bindings to Items, ItemWidth and the commands
 * resolve against these members.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using Xamarin.Forms.Xaml;
using AiForms.Renderers;

namespace POS_FORMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TablesView : ContentPage, INotifyPropertyChanged
    {

        #region Properties

        private Command _onAddTableCommand;
        public Command onAddTableCommand
        {
            get
            {
                if (_onAddTableCommand == null)
                {
                    // The command is built on first access and cached, so every binding gets the
                    // same instance.
                    _onAddTableCommand = new Command(async () =>
                    {


                        await onAddTable();

                    });
                }

                return _onAddTableCommand;

            }
        }
        private Command _onDeleteTableCommand;
        public Command onDeleteTableCommand
        {
            get
            {
                if (_onDeleteTableCommand == null)
                {
                    _onDeleteTableCommand = new Command(async () =>
                    {

                        await onDeleteTable();

                    });
                }

                return _onDeleteTableCommand;

            }
        }

        ObservableCollection<Tables> _items;
        public ObservableCollection<Tables> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                // Raises the change notification because onLoadTables replaces the whole
                // collection rather than editing it.
                OnPropertyChanged("Items");
            }
        }

        public double ItemWidth
        {
            get
            {
                // On a tablet the width is split by three, otherwise by two; a screen width of 900
                // gives 300 or 450.
                if (Globals.isTablet())
                {
                    return App.ScreenWidth / 3;
                }
                return App.ScreenWidth / 2;
            }
        }

        #endregion

        #region Initializations

        public TablesView()
        {
            InitializeComponent();
            Items = new ObservableCollection<Tables>();
            Data.ItemTapped += Data_ItemTapped;
            Data.Refreshing += Data_Refreshing;
            // onLoadTables makes a new collection, so it sets ItemsSource again to point the list
            // at it.
            Data.ItemsSource = Items;
            onLoadTables();
            BindingContext = this;
        }

        //Método para refrescar data
        private void Data_Refreshing(object sender, EventArgs e)
        {
            onLoadTables();
            // The load runs synchronously, so the refresh indicator can be cleared right after it.
            Data.IsRefreshing = false;

        }

        private void onLoadTables()
        {
            Items = new ObservableCollection<Tables>(ManagerDB.GetTables());
            Data.ItemsSource = Items;
        }


        /// <summary>
        /// Evento para cuando se le de clic a cualquier elemento en la data.
        /// </summary>
        private async void Data_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var mesa = e.Item as Tables;

            if (mesa != null)
            {
                // Falls back to a placeholder user named "Empleado" when no employee is set before
                // the sale page opens.
                if (Globals.Employer == null)
                {
                    Globals.Employer = new Users { Name = "Empleado" };
                }
                await Navigation.PushAsync(new SellPage(mesa));
            }
        }


        private async Task onAddTable()
        {
            var confirmed = await DisplayAlert("Confirmar", "¿Deseas agregar otra mesa?", "Si", "No");
            if (confirmed)
            {
                Tables tabla = new Tables();
                // The name comes from the current count: with 3 tables the new one is "Mesa #4",
                // and deleting then adding reuses the same name.
                tabla.Name = "Mesa #" + (Items.Count + 1).ToString();
                tabla.Bussy = false;

                // The table joins the list only when the store reports success.
                if (ManagerDB.TebleAdd(tabla))
                {
                    Items.Add(tabla);
                }
            }

        }


        private async Task onDeleteTable()
        {
            var confirmed = await DisplayAlert("Confirmar", "¿Deseas eliminar la última mesa?", "Si", "No");
            if (confirmed)
            {
                if (Items.Count > 0)
                {
                    var last = Items.LastOrDefault();
                    if (last != null)
                    {
                        // Only the last table is checked, and a busy one blocks deletion with an
                        // error message.
                        if (last.Bussy)
                        {
                            await DisplayAlert("Error", "No puedes eliminar una mesa que este ocupada.", "Ok");
                            return;
                        }

                        // The stored id removes the record, and the list drops the item only if
                        // that succeeds.
                        if (ManagerDB.TableDelete(last.id))
                        {
                            Items.Remove(last);
                        }
                    }
                }
                else
                {
                    await DisplayAlert("Vacío", "No hay mesas para eliminar", "Ok");
                }
            }
        }



        /// <summary>
        /// Pushes a new MainPage onto the navigation stack each time it runs.
        /// </summary>
        private async void onMainMenu(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new MainPage());
        }

        #endregion
    }
}
