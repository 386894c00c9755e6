/*
 * Lists clients by reloading them from ManagerDB whenever the page appears or RefreshCommand runs,
 * with a loading dialog and the IsRefreshing flag raised during the fetch. Each navigation handler
 * pushes a ClientInfoPage, given either the tapped client, the client with ID 1 or no model.
 */
using Acr.UserDialogs;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using POS_FORMS.Views.Client;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientsPage : ContentPage
    {
        /// <summary>
        /// Set only in the constructor and cleared in OnDisappearing, so it stays null when the
        /// same instance reappears after a pushed page is popped.
        /// </summary>
        public static ClientsPage window { get; private set; }

        public Command RefreshCommand { get; set; }
        private bool isRefreshing;
        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set
            {
                isRefreshing = value;
                // Raises the change notification so bindings to IsRefreshing update, since
                // BindingContext is the page itself.
                OnPropertyChanged("IsRefreshing");
            }
        }

        private List<Clients> Items = new List<Clients>();

        public ClientsPage()
        {
            InitializeComponent();

            RefreshCommand = new Command(async () =>
            {
                await onLoadClients();
            });

            BindingContext = this;
            window = this;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The load is started without being awaited, so OnAppearing returns while it
            // continues.
            onLoadClients();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            window = null;
        }

        private async Task onLoadClients()
        {
            Globals.Dialog.ShowLoading("Cargando Clientes...");

            // Yields for 100 ms before the synchronous GetClients call runs on this thread.
            await Task.Delay(100);
            IsRefreshing = true;

            Items = ManagerDB.GetClients();

            Data.ItemsSource = Items;

            IsRefreshing = false;

            Globals.Dialog.HideLoading();
        }

        private async void onItemCommand(object sender, ItemTappedEventArgs e)
        {
            // Taps on anything other than a Clients item are ignored.
            if (!(e.Item is Clients Model))
                return;

            await Navigation.PushAsync(new ClientInfoPage(Model));

        }
        private async void onClientGeneral(object sender, EventArgs e)
        {
            var Model = ManagerDB.GetClientByID(1);
            // Nothing happens when the lookup returns null.
            if (!(Model is null))
            {
                await Navigation.PushAsync(new ClientInfoPage(Model));
            }
        }
        private async void onNewItem(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ClientInfoPage());
        }

    }
}
