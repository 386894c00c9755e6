/*
 * Shows a popup where the user picks a start date, an end date and a selection index, all bound to
 * the page itself and raising change notifications. The static window field points at the instance
 * currently on screen: it is set when the page is built or appears and cleared when it disappears.
 * Confirming the choice checks the range, opens a ReportRangePage with the values and then closes
 * the popup.
 */
using POS_FORMS.Views.Reports;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportCalendarPage : PopupPage, INotifyPropertyChanged
    {
        public static ReportCalendarPage window { get; private set; }

        DateTime _startdate, _enddate;
        int _indexselect;

        public DateTime StartDate { get { return _startdate; } set { _startdate = value; OnPropertyChanged("StartDate"); } }
        public DateTime EndDate { get { return _enddate; } set { _enddate = value; OnPropertyChanged("EndDate"); } }
        public int IndexSelect { get { return _indexselect; } set { _indexselect = value; OnPropertyChanged("IndexSelect"); } }

        public ReportCalendarPage()
        {
            InitializeComponent();
            this.StartDate = DateTime.Now;
            this.EndDate = DateTime.Now;
            // Binding to the page itself lets the XAML bindings read and write the three
            // properties declared above.
            BindingContext = this;
            window = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            window = this;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            window = null;
        }

        private async void onAction(object sender, EventArgs e)
        {
            if (ReportRangePage.window == null)
            {
                // The cast truncates toward zero. An end date 12 hours before the start gives
                // TotalDays -0.5, which becomes 0 and passes the check, so only gaps of a full day
                // or more are rejected.
                int dias = (int)(this.EndDate - this.StartDate).TotalDays;
                if (dias < 0)
                {
                    await DisplayAlert("Atención", "La fecha final no puede ser menor a la fecha de inicio.", "Ok");
                    return;
                }

                await Navigation.PushAsync(new ReportRangePage(IndexSelect, this.StartDate, this.EndDate));

                await Task.Delay(100);
                try
                {
                    // Any exception from closing the popup is swallowed, so the report page that
                    // was already pushed stays open.
                    await PopupNavigation.Instance.PopAsync(true);
                }
                catch { }

            }
        }
    }
}
