/*
 * Numeric keypad popup for entering a quantity of an inventory item, with a caption picked from
 * the item's unit type. Digit and dot buttons append to the Numbers string, and delete removes its
 * last character. Accept parses that string as a decimal and raises ResultReturn with the item as
 * sender, then closes the popup. The page is its own binding context, so each property setter
 * raises a change notification that updates the view.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;
using POS_FORMS.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;

namespace POS_FORMS.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasculaPage :  Rg.Plugins.Popup.Pages.PopupPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by accept with Item as the sender and the parsed amount; with no handler
        /// attached, accept only closes the popup.
        /// </summary>
        public EventHandler<decimal> ResultReturn;

        private string _caption;
        private string _numbers;

        private Command _onAcceptCommand;
        public Command onAcceptCommand
        {
            get {
                // Created on first read and then cached, so every binding gets the same command
                // instance.
                return _onAcceptCommand == null ? (_onAcceptCommand = new Command(async () => { await onAccept(); })) : _onAcceptCommand;
            }
        }

        private Command _onCancelCommand;
        public Command onCancelCommand
        {
            get
            {
                return _onCancelCommand == null ? (_onCancelCommand = new Command(async () => { await onCancel(); })) : _onCancelCommand;
            }
        }

        private Command _onDeleteCommand;
        public Command onDeleteCommand
        {
            get
            {
                return _onDeleteCommand == null ? (_onDeleteCommand = new Command(async () => { await onDelete(); })) : _onDeleteCommand;
            }
        }
        
        public string Numbers
        {
            get { return _numbers; }
            set
            {
                _numbers = value;
                OnPropertyChanged(nameof(Numbers));
            }
        }

        private Inventario _item;
        public Inventario Item
        {
            get { return _item; }
            set
            {
                _item = value;
                OnPropertyChanged(nameof(Item));
            }
        }

        public string Caption
        {
            get { return _caption; }
            set
            {
                _caption = value;
                OnPropertyChanged(nameof(Caption));
            }
        }

        public BasculaPage(Inventario item)
        {
            InitializeComponent();
            // Starting at "0" gives delete and the leading-zero check a defined value to work on.
            Numbers = "0";
            Item = item;

            SetTitle();

            BindingContext = this;
        }

        private void SetTitle()
        {
            // Casts the stored unit number to the enum; a value outside the listed cases leaves
            // Caption unset.
            switch ((TypeUnits)Item.TypeUnit)
            {
                case TypeUnits.Default:
                    Caption = "Cantidad";
                    break;
                case TypeUnits.Kilos:
                    Caption = "Ingrese cantidad";
                    break;
                case TypeUnits.Litros:
                    Caption = "Mililitros";
                    break;
                case TypeUnits.Metros:
                    Caption = "Centimetros";
                    break;
                default:
                    break;
            }
        }

        private void onNumber(object sender, EventArgs e)
        {
            Button button = sender as Button;

            if (button is object)
            {
                // A lone "0" is replaced by the first digit pressed, so pressing 5 gives "5"
                // rather than "05"; "0." is kept because its length is 2.
                if (!String.IsNullOrEmpty(Numbers) && Numbers.Length == 1 && Numbers.Substring(0, 1) == "0")
                {
                    Numbers = "";
                }

                Numbers += button.Text;
            }
        }

        private async Task onDelete()
        {
            var n = Numbers.ToString();

            if (!String.IsNullOrEmpty(n) &&  n.Length > 0)
            {
                // Drops the last character, so "12" becomes "1", while "7" becomes empty and
                // resets to "0".
                var newNumbers = n.Substring(0, (n.Length - 1));

                if (!String.IsNullOrEmpty(newNumbers))
                {
                    Numbers = newNumbers;
                }
                else {
                    Numbers = "0";
                }
            }
        }

        private async Task onCancel()
        {
            await PopupNavigation.Instance.PopAsync();
        }

        private void onDot(object sender,EventArgs e)
        {
            // Allows a single decimal point: on "3.5" further dots are ignored, and an empty
            // string gets no dot.
            if (!String.IsNullOrEmpty(Numbers) && !Numbers.Contains(".")) {
                Numbers += ".";
            }
        }

        private async Task onAccept()
        {
            decimal n = 0;
            
            if (ResultReturn is object)
            {
                try
                {
                    // Invariant culture reads "." as the separator on any device locale, so "2.5"
                    // becomes 2.5.
                    n = Convert.ToDecimal(Numbers, CultureInfo.InvariantCulture);
                }
                catch {
                    // Text that fails to parse yields zero instead of an exception.
                    n = 0;
                }
  
                ResultReturn(Item, n);
            }

            // Runs whether or not a handler was attached.
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
