/*
 * A popup number pad that builds a decimal amount as text in Numbers and binds its own properties
 * as the binding context. Digit and dot handlers append to the text, delete trims it, and the
 * pending or accept actions parse it and hand the value to ResultReturn before closing. Cancel
 * only closes the popup.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Popups
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NumberPadPage : PopupPage, INotifyPropertyChanged
	{
        /// <summary>
        /// Receives the parsed amount. The sender argument is the boxed int 0 for pending or 1 for
        /// accept, so one subscriber can tell the two apart.
        /// </summary>
        public EventHandler<decimal> ResultReturn;

        string _caption;
        string _numbers;

        #region Commands
        /// <summary>
        /// Each command is created on first access and cached, so repeated binding reads return the
        /// same instance.
        /// </summary>
        Command _onCancelCommand;
        public Command onCancelCommand
        {
            get { return _onCancelCommand ?? (_onCancelCommand = new Command(async () => await onCancel())); }
        }

        Command _onDeleteCommand;
        public Command onDeleteCommand
        {
            get { return _onDeleteCommand ?? (_onDeleteCommand = new Command(async () => await onDelete())); }
        }

        Command _onPendingCommand;
        public Command onPendingCommand
        {
            get { return _onPendingCommand ?? (_onPendingCommand = new Command(async () => await onPending())); }
        }

        Command _onAcceptCommand;
        public Command onAcceptCommand
        {
            get { return _onAcceptCommand ?? (_onAcceptCommand = new Command(async () => await onAccept())); }
        }
        #endregion

        public string Numbers
        {
            get { return _numbers; }
            set
            {
                _numbers = value;
                // Raising the change notification keeps the bound display in step with every edit.
                OnPropertyChanged("Numbers");
            }
        }

        public string Caption
        {
            get { return _caption; }
            set
            {
                _caption = value;
                OnPropertyChanged("Caption");
            }
        }

        public NumberPadPage()
        {
            InitializeComponent();

            // The pad starts at "0" so the display is never blank and delete has a floor to return
            // to.
            Numbers = "0";

            BindingContext = this;

        }

        private void onNumber(object sender, EventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                if (!string.IsNullOrEmpty(Numbers))
                {
                    // A lone "0" is cleared before appending, so typing 5 gives "5" rather than
                    // "05". "0." has length 2 and is kept, so typing 5 then gives "0.5".
                    if (Numbers.Length == 1 && Numbers.Substring(0, 1) == "0")
                    {
                        Numbers = "";
                    }
                }

                Numbers += button.Text;
            }
        }

        async Task onDelete()
        {
            var strNrs = Numbers.ToString();
            if (!string.IsNullOrEmpty(strNrs) && strNrs.Length > 0)
            {
                var newStrNrs = strNrs.Substring(0, strNrs.Length - 1);
                if (!string.IsNullOrEmpty(newStrNrs))
                {
                    Numbers = newStrNrs;
                }
                else
                {
                    // Deleting the last character restores "0" instead of an empty string. For
                    // example, "7" becomes "0".
                    Numbers = "0";
                }
            }
        }

        private void onDot(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(Numbers))
            {
                // Only one decimal point is allowed per number.
                if (!Numbers.Contains("."))
                {
                    Numbers += ".";
                }
            }
        }

        async Task onCancel()
        {
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }

        async Task onPending()
        {
            decimal devolver = 0;

            if (ResultReturn != null)
            {
                try
                {
                    // The invariant culture makes "." the decimal separator whatever the device
                    // locale. Text that fails to convert yields 0.
                    devolver = Convert.ToDecimal(Numbers, CultureInfo.InvariantCulture);
                }
                catch
                {
                    devolver = 0;
                }

                // Parsing and the callback run only when a handler is attached. The popup is
                // closed either way.
                ResultReturn(0, devolver);
            }

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }

        async Task onAccept()
        {
            decimal devolver = 0;

            if (ResultReturn != null)
            {
                try
                {
                    devolver = Convert.ToDecimal(Numbers, CultureInfo.InvariantCulture);
                }
                catch
                {
                    devolver = 0;
                }

                // This mirrors onPending, except the sender is 1.
                ResultReturn(1, devolver);
            }

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }
    }
}
