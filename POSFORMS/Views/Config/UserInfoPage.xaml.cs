/*
 * Lets the user add a new account or edit an existing one, checking the entered fields and saving
 * them through ManagerDB. The constructor picks add or edit mode by whether the argument is null,
 * and binds the page to the User object. onAction checks the fields in a fixed order, stores a
 * hashed new password and then adds or updates the account. onDelete removes the account. The
 * static window property points to this page from the constructor and OnAppearing until
 * OnDisappearing.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Config
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserInfoPage : ContentPage, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Assigned only through the User setter, so SetProperty raises PropertyChanged only when
        /// the reference actually changes.
        /// </summary>
        private Users _user;
        public Users User
        {
            get => _user;
            set => SetProperty(ref _user, value, nameof(User));
        }

        /// <summary>
        /// Null after OnDisappearing, and set again by OnAppearing when the page returns.
        /// </summary>
        public static UserInfoPage window { get; private set; }

        /// <summary>
        /// Set once in the constructor; onAction uses it to choose AddUser or UserUpdate.
        /// </summary>
        bool isnew;

        /// <summary>
        /// With a null item, User = item leaves the null field unchanged and raises no event; the
        /// following User = new Users() stores an empty account and raises it.
        /// </summary>
        public UserInfoPage(Users item)
        {
            InitializeComponent();

            User = item;
            window = this;

            if (User == null)
            {
                User = new Users();
                Title = "Agregar usuario";
                isnew = true;
                BtnAction.Text = "Agregar usuario";
                PreviousPasswordRow.IsVisible = false;
            }
            else
            {
                Title = "Editar usuario";
                isnew = false;
                PreviousPasswordRow.IsVisible = true;
            }

            // The page binds to the same Users instance the caller passed in, and onAction later
            // writes the password hash into that same instance.
            BindingContext = User;

        }

        /// <summary>
        /// Each failed check shows an alert and returns before any database write. The order is
        /// name, login, passwords, code present, code length, code owner.
        /// </summary>
        async void onAction(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(User.Name))
            {
                await DisplayAlert("Requerido", "Debes colocar un nombre para el usuario.", "Ok");
                return;
            }

            if (string.IsNullOrEmpty(User.User))
            {
                await DisplayAlert("Requerido", "Debes colocar un usuario.", "Ok");
                return;
            }

            // Only an admin account that already has a password may leave both fields empty; it
            // then keeps that password.
            if (User.Access != Preferences.AdminAcess || string.IsNullOrEmpty(User.Password)
                || !string.IsNullOrEmpty(TxtNewPassword.Text) || !string.IsNullOrEmpty(TxtRepeatPassword.Text))
            {
                if (string.IsNullOrEmpty(TxtNewPassword.Text) || string.IsNullOrEmpty(TxtRepeatPassword.Text))
                {
                    await DisplayAlert("Requerido", "Debes colocar una contraseña.", "Ok");
                    return;
                }

                if (TxtNewPassword.Text != TxtRepeatPassword.Text)
                {
                    await DisplayAlert("Requerido", "La contraseña introducida no coincide.", "Ok");
                    return;
                }
            }

            if (string.IsNullOrEmpty(User.Code))
            {
                await DisplayAlert("Requerido", "Debes colocar una código de acceso.", "Ok");
                return;
            }

            // Codes shorter than 4 characters are rejected here. When the code comes from the
            // entry handled by onCodeChange, longer input is cut to 4, so it is exactly 4
            // characters.
            if (User.Code.Length < 4)
            {
                await DisplayAlert("Requerido", "El código de acceso debe ser de 4 dígitos.", "Ok");
                return;
            }

            // Finding a holder only counts as a clash when it is a different ID, so an edited
            // account may keep its own code.
            var owner = ManagerDB.AccessWithCode(User.Code);
            if (owner != null && owner.ID != User.ID)
            {
                await DisplayAlert("Requerido", "El código de acceso ya está en uso.", "Ok");
                return;
            }

            // The password's hash is stored only after every check has passed, so a failed save
            // attempt leaves User.Password as it was; left empty, the old password stays.
            if (!string.IsNullOrEmpty(TxtNewPassword.Text))
                User.Password = ManagerDB.HashPassword(TxtNewPassword.Text);

            // The page closes only after a successful write. On failure it stays open, and
            // User.Password already holds any new hash.
            if (isnew)
            {
                if (ManagerDB.AddUser(User))
                {
                    await DisplayAlert("Agregado", "Se ha agregado el usuario", "Ok");
                    await Navigation.PopAsync();
                }
                else
                {
                    await DisplayAlert("Error", "No fue posible agregar el usuario", "Ok");
                    return;
                }
            }
            else
            {
                if (ManagerDB.UserUpdate(User))
                {
                    await DisplayAlert("Actualizado", "Se ha actualizado el usuario", "Ok");
                    await Navigation.PopAsync();
                }
                else
                {
                    await DisplayAlert("Error", "No fue posible actualizar el usuario", "Ok");
                    return;
                }

            }


        }


        /// <summary>
        /// The protected IDs are checked before DelUser is called; the page closes only when the
        /// delete succeeds.
        /// </summary>
        async void onDelete(object sender, EventArgs e)
        {

            // IDs 1 and 2 are the built-in accounts (Admin, Empleado) and can never be deleted
            // from this page.
            if (User.ID == 1 || User.ID == 2)
            {
                await DisplayAlert("Error", "No puedes eliminar este usuario", "Ok");

            }
            else
            {

                if (ManagerDB.DelUser(User.ID))
                {
                    await DisplayAlert("Eliminado", "Se ha eliminado el usuario", "Ok");
                    await Navigation.PopAsync();
                }
                else
                {
                    await DisplayAlert("Error", "No fue posible eliminar el usuario", "Ok");
                    return;
                }

            }


        }

        /// <summary>
        /// Remove(4) keeps the first four characters, so "12345" becomes "1234". Setting entry.Text
        /// fires TextChanged again with length 4, which stops the repeat.
        /// </summary>
        void onCodeChange(object sender, TextChangedEventArgs e)
        {
            Entry entry = sender as Entry;
            if (e.NewTextValue.Length > 4)
            {
                entry.Text = entry.Text.Remove(4);
            }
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

        /// <summary>
        /// Uses the default equality comparer: an equal value returns false with no notification.
        /// Otherwise the value is stored, then onChanged runs, then OnPropertyChanged is raised,
        /// and true is returned.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }




    }

}
