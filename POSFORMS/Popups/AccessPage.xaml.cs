/*
 * A popup that collects a four-digit access code from keypad buttons, shows progress through four
 * indicator flags bound to the page, and when the fourth digit arrives looks up the matching user
 * through ManagerDB. A found user is handed to CallBack after the popup closes, provided they meet
 * the required access level. The page is its own binding context, so every property setter raises
 * change notifications for the XAML. Numbers is the shared state: keypad and delete handlers edit
 * it, then call onChangePassword, which syncs the indicators and starts the check.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using System.Runtime.CompilerServices;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccessPage : PopupPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Points to the popup while it is showing: set in the constructor and OnAppearing, cleared
        /// to null in OnDisappearing.
        /// </summary>
        public static AccessPage window { get; private set; }

        /// <summary>
        /// Receives the matched user, with the boxed integer 0 as sender. If no handler is
        /// attached, entering four digits only clears the code.
        /// </summary>
        public EventHandler<Users> CallBack;

        private Command _closeCommand;
        /// <summary>
        /// Built lazily on first access and reused afterwards; closing pops the top popup without
        /// invoking CallBack.
        /// </summary>
        public Command CloseCommand => _closeCommand ?? (_closeCommand = new Command(async () => await onClose()));

        private Command _deleteCommand;
        public Command DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command(async () => await onDelete()));

        private string _caption;
        /// <summary>
        /// Set while onAccessCode is running, so reaching four digits again during that time does
        /// not start a second lookup.
        /// </summary>
        private bool _iscallback;

        private bool _IsPassword1;
        private bool _IsPassword2;
        private bool _IsPassword3;
        private bool _IsPassword4;

        public bool IsPassword1
        {
            get => _IsPassword1;
            set
            {
                _IsPassword1 = value;
                OnPropertyChanged();
            }
        }

        public bool IsPassword2
        {
            get => _IsPassword2;
            set
            {
                _IsPassword2 = value;
                OnPropertyChanged();
            }
        }

        public bool IsPassword3
        {
            get => _IsPassword3;
            set
            {
                _IsPassword3 = value;
                OnPropertyChanged();
            }
        }

        public bool IsPassword4
        {
            get => _IsPassword4;
            set
            {
                _IsPassword4 = value;
                OnPropertyChanged();
            }
        }

        public string Caption
        {
            get => _caption;
            set
            {
                _caption = value;
                OnPropertyChanged();
            }
        }

        private string _numbers;
        public string Numbers
        {
            get => _numbers;
            set
            {
                _numbers = value;
                OnPropertyChanged();
            }
        }

        private UserAccess _access;
        public UserAccess Access
        {
            get => _access;
            set
            {
                _access = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The default access level is Administrador, so only an administrator's code is accepted
        /// unless the caller passes another level.
        /// </summary>
        public AccessPage(string caption, UserAccess access = UserAccess.Administrador)
        {
            InitializeComponent();
            Caption = caption;
            Access = access;
            _iscallback = false;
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

        void onNumber(object sender, EventArgs e)
        {
            Button button = (sender as Button);

            if (button != null)
            {
                // Numbers starts as null; concatenating onto null yields just the button text, so
                // Length is safe in onChangePassword.
                Numbers += button.Text;
                onChangePassword();
            }
        }

        /// <summary>
        /// Turns on as many indicators as there are digits, from the left. For example, "12" sets
        /// IsPassword1 and IsPassword2 and clears the other two.
        /// </summary>
        void onChangePassword()
        {
            switch (Numbers.Length)
            {
                case 0:
                    {
                        IsPassword1 = false;
                        IsPassword2 = false;
                        IsPassword3 = false;
                        IsPassword4 = false;
                        break;
                    }
                case 1:
                    {
                        IsPassword1 = true;
                        IsPassword2 = false;
                        IsPassword3 = false;
                        IsPassword4 = false;
                        break;
                    }
                case 2:
                    {
                        IsPassword1 = true;
                        IsPassword2 = true;
                        IsPassword3 = false;
                        IsPassword4 = false;
                        break;
                    }
                case 3:
                    {
                        IsPassword1 = true;
                        IsPassword2 = true;
                        IsPassword3 = true;
                        IsPassword4 = false;
                        break;
                    }
                case 4:
                    {
                        IsPassword1 = true;
                        IsPassword2 = true;
                        IsPassword3 = true;
                        IsPassword4 = true;

                        if (!_iscallback)
                        {
                            onAccessCode();
                        }
                        break;
                    }
                // Covers more than four characters, such as digits pressed during onAccessCode's
                // delay or a multi-character button text. "12345" is cut back to "1234", which
                // onAccessCode then uses for its lookup.
                default:
                    {
                        IsPassword1 = true;
                        IsPassword2 = true;
                        IsPassword3 = true;
                        IsPassword4 = true;

                        Numbers = Numbers.Substring(0, 4);
                        break;
                    }
            }
        }

        /// <summary>
        /// Async void, so onChangePassword returns before this finishes.
        /// </summary>
        async void onAccessCode()
        {
            _iscallback = true;

            // Digits pressed during this 100 ms wait go through the default branch and are
            // trimmed, so the lookup still sees four characters.
            await Task.Delay(100);

            if (CallBack != null)
            {
                Users _user = ManagerDB.AccessWithCode(Numbers);

                if (_user != null)
                {
                    // When the page requires Administrador, a found user with any other level is
                    // rejected silently and the popup stays open. For any other required level,
                    // every found user is accepted.
                    if (Access == UserAccess.Administrador)
                    {
                        if (_user.Access == (int)UserAccess.Administrador)
                        {
                            // The popup is popped before CallBack runs, so the handler works with
                            // the popup already closed.
                            await PopupNavigation.Instance.PopAsync();

                            CallBack?.Invoke(0, _user);
                        }
                    }
                    else
                    {
                        await PopupNavigation.Instance.PopAsync();

                        CallBack?.Invoke(0, _user);
                    }
                }
            }

            // Runs on success, on rejection and when no handler is set, clearing the code and all
            // indicators so the next attempt starts empty.
            Numbers = string.Empty;
            onChangePassword();
            _iscallback = false;
        }

        async Task onClose()
        {
            await PopupNavigation.Instance.PopAsync();
        }

        /// <summary>
        /// Declared async but awaits nothing, so it runs synchronously. It removes the last digit,
        /// for example "123" becomes "12", and does nothing when Numbers is null or empty.
        /// </summary>
        async Task onDelete()
        {
            if (!string.IsNullOrEmpty(Numbers) && Numbers.Length > 0)
            {
                string newNumbers = Numbers.Substring(0, Numbers.Length - 1);

                if (!string.IsNullOrEmpty(newNumbers))
                {
                    Numbers = newNumbers;
                }
                else
                {
                    Numbers = "";
                }

                onChangePassword();
            }
        }

        /// <summary>
        /// Shows a fixed help message containing the default access code and where it can be
        /// changed.
        /// </summary>
        async void onHelp(object sender, EventArgs e)
        {
            await DisplayAlert("Ayuda", "Tu código de acceso de defecto es: 0000\n\nEste código puede ser cambiado en la sección de Configuración > Usuarios.", "Ok");
        }
    }
}
