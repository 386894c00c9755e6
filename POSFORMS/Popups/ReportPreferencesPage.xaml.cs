using System;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;

namespace POS_FORMS.Popups
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReportPreferencesPage : PopupPage
	{
        ObservableCollection<ItemPreferences> items = new ObservableCollection<ItemPreferences>();

        public ReportPreferencesPage()
        {
            InitializeComponent();

            // The list is bound before it is filled; as an ObservableCollection it reports each
            // Add to the ListView.
            Data.ItemsSource = items;

            Load_Preferences();

            BindingContext = this;
        }

        private void Load_Preferences()
        {
            ItemPreferences item = new ItemPreferences();
            item.Name = "Ingresos";
            // Each Use starts from Globals.Reports, so the switches show the current flags.
            item.Use = Globals.Reports[0];
            items.Add(item);

            item = new ItemPreferences();
            item.Name = "Efectivo";
            item.Use = Globals.Reports[1];
            items.Add(item);

            item = new ItemPreferences();
            item.Name = "Tarjeta";
            item.Use = Globals.Reports[2];
            items.Add(item);

            item = new ItemPreferences();
            item.Name = "Transfer";
            item.Use = Globals.Reports[3];
            items.Add(item);

            item = new ItemPreferences();
            item.Name = "Gastos";
            item.Use = Globals.Reports[4];
            items.Add(item);

            item = new ItemPreferences();
            item.Name = "Reembolsos";
            item.Use = Globals.Reports[5];
            items.Add(item);

            item = new ItemPreferences();
            item.Name = "Descuentos";
            item.Use = Globals.Reports[6];
            items.Add(item);

            item = new ItemPreferences();
            item.Name = "En Caja";
            item.Use = Globals.Reports[7];
            items.Add(item);
            
			item = new ItemPreferences();
			item.Name = "Impuestos";
			item.Use = Globals.Reports[8];
			items.Add(item);

			item = new ItemPreferences();
			item.Name = "P. Unitario";
			item.Use = Globals.Reports[9];
			items.Add(item);

			item = new ItemPreferences();
			item.Name = "Ganancias";
			item.Use = Globals.Reports[10];
			items.Add(item);

			item = new ItemPreferences();
			item.Name = "Pendientes";
			item.Use = Globals.Reports[11];
			items.Add(item);
		}

		async void onSave(object sender, System.EventArgs e)
		{
			int i = 0;
			string valor = string.Empty;

			foreach (var item in items)
			{
				// Position i in the list is the Globals.Reports index, so this relies on
				// Load_Preferences adding rows in index order 0 to 11; inserting or reordering a
				// row shifts every saved flag.
				Globals.Reports[i] = item.Use;
				i++;
				// Builds one "1" or "0" per row, each followed by a comma, so twelve rows give a
				// string like "1,0,1,...,1," with a trailing comma that any reader of
				// ReportPreferences must tolerate.
				valor += (item.Use == true ? "1" : "0") + ",";
			}

			Globals.Config.ReportPreferences = valor;

			// Globals.Reports is already updated before this save, so the in-memory flags change
			// even if persisting fails.
			ManagerDB.ConfigSave(Globals.Config);

			await PopupNavigation.Instance.PopAsync(true);
		}

	}
}
