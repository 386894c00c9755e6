/*
 * A popup page that shows a fixed list of four help entries, each a title and a description, and
 * closes when its close handler runs. The constructor builds the controls, fills and binds the
 * list, then binds the page to itself.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using POS_FORMS.Models;

namespace POS_FORMS.Popups {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage : PopupPage
    {
        /// <summary>
        /// Holds the help entries. onHelp fills it once and hands it to the Data list as that
        /// list's ItemsSource.
        /// </summary>
        ObservableCollection<HelpItem> items = new ObservableCollection<HelpItem>();
        public HelpPage() {
            InitializeComponent();
            // This must follow InitializeComponent, because onHelp assigns to Data, which exists
            // only after the XAML has loaded.
            onHelp();
            BindingContext = this;
        }

        /// <summary>
        /// Adds the entries in display order. items is never cleared, so calling this again would
        /// duplicate every entry.
        /// </summary>
        void onHelp() {
            var item = new HelpItem { Title = "Contraseña de administrador", Description = "El sistema no tiene contraseña de administrador de forma predeterminada." };
            items.Add(item);

            item = new HelpItem { Title = "Código de seguridad", Description = "El código de seguridad para ingresar a las secciones de Teltelin POS de forma predeterminada es: 0000" };
            items.Add(item);

            item = new HelpItem { Title = "Impresora en Android", Description = "En android es necesario vincular por bluetooth el dispositivo desde la configuración sistema." };
            items.Add(item);

            item = new HelpItem { Title = "¿Necesitas ayuda?", Description = "Estamos aqui para ayudarte, contacta al equipo de soporte y te ayudaremos a resolver tus dudas." };
            items.Add(item);

            Data.ItemsSource = items;
        }

        async void onItemCommand(object sender, ItemTappedEventArgs e) {
            var item = e.Item as HelpPage;
        }

        /// <summary>
        /// Pops the most recently pushed popup from the shared popup stack, with animation, which
        /// closes this page while it is the one on top.
        /// </summary>
        async void onClose(object sender, EventArgs e) {
            await PopupNavigation.Instance.PopAsync(true);
        }
    }
}
