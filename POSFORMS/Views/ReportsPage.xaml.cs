/*
 * Exposes six report commands for the page to bind to, each built lazily on first read and cached
 * in its own field. The page sets itself as its binding context, so its controls reach these
 * properties directly. Only the calendar command navigates, pushing a new CalendarPage; the other
 * five show the same alert dialog and stay on the page.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using POS_FORMS.Views.Reports;

namespace POS_FORMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportsPage : ContentPage
    {
       


        Command _saldosCommand;
        /// <summary>
        /// Created on first read and reused afterward, so every binding gets the same Command
        /// instance; the other five commands follow this pattern.
        /// </summary>
        public Command SaldosCommand => _saldosCommand ?? (_saldosCommand = new Command(async () => await onSaldos()));

        Command _calendarioCommand;
        public Command CalendarioCommand => _calendarioCommand ?? (_calendarioCommand = new Command(async () => await onCalendario()));

        Command _TopSellCommand;
        public Command TopSellCommand => _TopSellCommand ?? (_TopSellCommand = new Command(async () => await onTopSell()));
        async Task onTopSell()
        {

            await DisplayAlert("Desabilitado", "En proceso...", "OK");
        }


        Command _EstadisticasCommand;
        public Command EstadisticasCommand => _EstadisticasCommand ?? (_EstadisticasCommand = new Command(async () => await onEstadisticas()));
        async Task onEstadisticas()
        {
            await DisplayAlert("Desabilitado", "En proceso...", "OK");
        }

        Command _ComisionesCommand;
        public Command ComisionesCommand => _ComisionesCommand ?? (_ComisionesCommand = new Command(async () => await onComisiones()));
        async Task onComisiones()
        {
            await DisplayAlert("Desabilitado", "En proceso...", "OK");
        }

        Command _OtrosCommand;
        public Command OtrosCommand => _OtrosCommand ?? (_OtrosCommand = new Command(async () => await onOtros()));
        async Task onOtros()
        {
            await DisplayAlert("Desabilitado", "En proceso...", "OK");
        }

        public ReportsPage()
         {
            InitializeComponent();
            this.BindingContext = this;

        }

        async Task onSaldos()
        {
            await DisplayAlert("Desabilitado", "En proceso...", "OK");
        }
        async Task onCalendario()
        {
            // Needs the page to be hosted inside a NavigationPage; each call pushes a fresh
            // CalendarPage.
            await Navigation.PushAsync(new CalendarPage());
        }
    }
}
