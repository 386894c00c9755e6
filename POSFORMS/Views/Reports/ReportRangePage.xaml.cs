/*
 * Shows a date-range report in one of three modes chosen by the index passed in: sales totals,
 * summed Ganancia over the same invoices, or expense movements shown as Invoice rows. The page is
 * its own binding context. Each time it appears it rebuilds Items and Total from ManagerDB. The
 * print command hands the current rows and Total to PrintReportRange.
 */
using POS_FORMS.Helpers;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportRangePage : ContentPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Set in the constructor and in OnAppearing, and cleared in OnDisappearing, so it is null
        /// while the page is hidden.
        /// </summary>
        public static ReportRangePage window { get; private set; }
        DateTime _startdate, _enddate;
        decimal _total;
        public DateTime StartDate
        {
            get => _startdate;
            set
            {
                _startdate = value;
                OnPropertyChanged("StartDate");
            }
        }
        public DateTime EndDate
        {
            get => _enddate;
            set
            {
                _enddate = value;
                OnPropertyChanged("EndDate");
            }
        }
        public decimal Total
        {
            get => _total;
            set
            {
                _total = value;
                OnPropertyChanged("Total");
            }
        }
        Command _onPrinterCommand;
        /// <summary>
        /// Created on first access and reused afterwards; executing it runs onPrinter.
        /// </summary>
        public Command onPrinterCommand
        {
            get
            {
                return _onPrinterCommand ?? (_onPrinterCommand = new Command(async () => await onPrinter()));
            }
        }
        /// <summary>
        /// Cases 0 and 1 of onLoadReport replace this instance instead of filling it, so the
        /// ListView's ItemsSource must be reassigned after loading.
        /// </summary>
        ObservableCollection<Invoice> Items = new ObservableCollection<Invoice>();
        int indexSelect;
        public ReportRangePage(int index, DateTime start, DateTime end)
        {
            InitializeComponent();
            window = this;
            indexSelect = index;
            // An index outside 0–2 keeps the default title and later loads no rows.
            switch(indexSelect)
            {
                case 0: Title = "Ventas"; break;
                case 1: Title = "Ingresos"; break;
                case 2: Title = "Gastos"; break;
            }
            StartDate = start;
            EndDate = end;
            Notas.ItemsSource = Items;
            BindingContext = this;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The returned task is not awaited, but the method contains no await, so its work
            // finishes before this call returns.
            onLoadReport();
            window = this;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            window = null;
        }
        async Task onLoadReport()
        {
            // Case 2 appends to the existing collection, so clearing prevents duplicate rows when
            // the page appears again.
            Items.Clear();
            // Reset so that repeated loads do not add onto the previous total; each += below
            // raises a Total change notification.
            Total = 0;
            switch (indexSelect)
            {
                case 0:
                    // Both dates are formatted with Globals.FormatValidDate before being passed to
                    // the query.
                    Items = new ObservableCollection<Invoice>(ManagerDB.InvoiceForDateRange(StartDate.ToString(Globals.FormatValidDate), EndDate.ToString(Globals.FormatValidDate)));
                    foreach(var item in Items)
                    {
                        Total += item.Total;
                    }
                    break;
                case 1:
                    Items = new ObservableCollection<Invoice>(ManagerDB.InvoiceForDateRange(StartDate.ToString(Globals.FormatValidDate), EndDate.ToString(Globals.FormatValidDate)));
                    foreach (var item in Items)
                    {
                        // Same invoice set as case 0, but summing profit; for example, Ganancia
                        // values of 10 and 15 give a Total of 25.
                        Total += item.Ganancia;
                    }
                    break;
                case 2:
                    
                    var movimientos = ManagerDB.GetMovimientosByDate(StartDate.ToString(Globals.FormatValidDate), EndDate.ToString(Globals.FormatValidDate));
                    foreach (var item in movimientos)
                    {
                        // Expense entries are wrapped as Invoice rows so the shared item template
                        // can show them. InvoiceType.Gasto is the value the colour converter receives
                        // for these rows.
                        Items.Add(new Invoice
                        {
                            InvoiceType = (int)InvoiceType.Gasto,
                            InvoiceCode = Strings.ConseptoName[item.Consepto],
                            Date = item.Fecha,
                            Fecha = item.Fecha,
                            Paid = 3,
                            ID = item.ID,
                            Ganancia = 0,
                            Impuesto = 0,
                            Total = item.Cantidad,
                            Description = item.Descripcion
                        });
                        // For expenses the total is the sum of Cantidad, which also fills each
                        // row's Total.
                        Total += item.Cantidad;
                    }
                    break;
            }
            // Rebinding is needed because cases 0 and 1 replaced the collection the list was bound
            // to.
            Notas.ItemsSource = Items;
        }
        void onItemCommand(object sender, ItemTappedEventArgs e)
        {

        }
        async Task onPrinter()
        {
            // Passes a copy of the current rows, along with the mode, dates and Total, to the
            // printer.
            var print = new POS_FORMS.Print.PrintReportRange(indexSelect, StartDate, EndDate, Items.ToList(), Total);
            await print.Print();
        }
    }
}
