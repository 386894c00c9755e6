/*
 * Shows a report calendar in the current culture, where tapping a day pushes a day report page and
 * a bound command opens a calendar popup. The static window property points at this page only
 * while it is on screen, and both handlers check the target's own window property so a second copy
 * is not opened.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Globalization;
using Rg.Plugins.Popup.Services;

namespace POS_FORMS.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarPage : ContentPage
    {
        public static CalendarPage window { get; private set; }

        private Command _onCalendarCommand;
        public Command onCalendarCommand
        {
            get
            {
                // Built on first access and cached, so every binding gets the same command
                // instance.
                return _onCalendarCommand ?? (_onCalendarCommand = new Command(async () => { await onCalendar(); }));
            }
        }

        async Task onCalendar()
        {
            if(Popups.ReportCalendarPage.window == null)
            {
                var popup = new Popups.ReportCalendarPage();
                await PopupNavigation.Instance.PushAsync(popup);
            }
        }

        public CalendarPage()
        {
            InitializeComponent();

            calendar.Culture = CultureInfo.CurrentCulture;
            calendar.onClickDay += onClickDay;

            // The XAML bindings to onCalendarCommand resolve against the page itself.
            BindingContext = this;
            window = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // OnDisappearing clears window, so returning to this page, for example back from a day
            // report, must set it again.
            window = this;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            window = null;
        }

        async void onClickDay(object sender, DateTime e)
        {
            // A non-null window means a day report is already open, so further taps do nothing.
            if (ReportDayPage.window == null)
            {
                Globals.Dialog.ShowLoading("Espere por favor...");
                var page = new ReportDayPage(e);
                await Navigation.PushAsync(page);
                Globals.Dialog.HideLoading();
            }
        }
    }
}
