/*
 * Lists users loaded from ManagerDB each time the page appears and opens UserInfoPage for a tapped
 * user or for a new entry. The static window property points to this instance while it is shown
 * and is cleared when it disappears.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Config
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UsersPage : ContentPage
    {
        public static UsersPage window { get; private set; }

        private List<Users> Items = new List<Users>();

        public UsersPage()
        {
            InitializeComponent();
            Data.ItemsSource = Items;
            BindingContext = this;
            window = this;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Reloading here also runs when returning from UserInfoPage; since Items becomes a new
            // list, ItemsSource is reassigned on the next line.
            Items = ManagerDB.GetUsers();
            Data.ItemsSource = Items;
            window = this;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            window = null;
        }

        private async void onItemCommand(object sender, ItemTappedEventArgs e)
        {
            // Taps are ignored while UserInfoPage.window is non-null.
            if (UserInfoPage.window == null)
            {
                Users user = e.Item as Users;
                if (user != null)
                {
                    Data.SelectedItem = null;
                    await Navigation.PushAsync(new UserInfoPage(user));
                }
            }
        }

        private async void onNewItem(object sender, EventArgs e)
        {
            // Null is passed instead of a tapped user.
            await Navigation.PushAsync(new UserInfoPage(null));
        }
    }
}
