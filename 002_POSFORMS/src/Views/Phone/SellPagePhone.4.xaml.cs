using System.Collections.ObjectModel;
using System.Linq;
using POS_FORMS.Models;
using POS_FORMS.Resources.Dictionary.Language;
using POS_FORMS.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Phone
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SellPagePhone : ContentView
    {
        public SellPageAppPhoneViewModel SellPageAppPhoneViewModel { get; set; }

        public SellPagePhone()
        {
            InitializeComponent();
            CreateTextSearch();
            ButtonLogout.Clicked += BtnLogout_Clicked;
            ButtonClose.Clicked += BtnClose_Clicked;
            ButtonPlay.Clicked += BtnPlay_Clicked;
            ButtonPause.Clicked += BtnPause_Clicked;
            ButtonReset.Clicked += BtnReset_Clicked;
            ButtonUpdateData.Clicked += BtnUpdate_ClickedData;
            RefreshData();
        }

        public void RefreshData()
        {
            // Without a view model this does nothing and both views keep their current visibility.
            if (SellPageAppPhoneViewModel == null) return;
            // Exactly one of the grid and the list is visible at a time.
            if (SellPageAppPhoneViewModel.IsDataGrid)
            {
                ListTicketArticles.IsVisible = false;
                GridTicketSells.IsVisible = true;
            }
            else
            {
                ListTicketArticles.IsVisible = true;
                GridTicketSells.IsVisible = false;
            }
        }

        private void CreateTextSearch()
        {
            if (SellPageAppPhoneViewModel.ArticlesDB == null)
            {
                // Loaded only when the list is still null, so later calls reuse the cached list
                // and do not see database changes made since.
                SellPageAppPhoneViewModel.ArticlesDB = AppDatabase.Database.GetObjects<Articles>($"SELECT * FROM Articles ORDER BY Description ASC").ToList();
            }
            if (SellPageAppPhoneViewModel.SearchArticlesLosted == null)
            {
                // Only lost articles not yet tied to a sale (IDSell '0') are taken, sorted by
                // description.
                SellPageAppPhoneViewModel.SearchArticlesLosted = AppDatabase.Database.GetObjects<LostArticles>($"SELECT * FROM LostArticles WHERE IDSell = '0' ORDER BY Description ASC").ToList();
            }
            // Must run after the ArticlesDB load above, because the search result is built from
            // that list.
            SellPageAppPhoneViewModel.GetSearchResultEnd = SellPageAppPhoneViewModel.StaticMethods.CreateTextsSearch(SellPageAppPhoneViewModel.StaticMethods, SellPageAppPhoneViewModel.ArticlesDB, Refs.Search);


        }

        void BtnUpdate_ClickedData(object sender, System.EventArgs e)
        {
            // Pending sales are listed newest first; the update button is hidden afterwards, so
            // another reload needs it to be shown again.
            SellPageAppPhoneViewModel.UpdatedDataList = new ObservableCollection<TempDataSell>(AppDatabase.Database.GetObjects<TempDataSell>($"SELECT * FROM TempDataSell WHERE TicketNumber > '0' ORDER BY CreationDate DESC")).ToList();
            GridButtonUpdated.IsVisible = false;
        }

        void BtnReset_Clicked(object sender, System.EventArgs e)
        {
            SellPageAppPhoneViewModel.StaticMethods.ResetTimer();
        }

        void BtnPause_Clicked(object sender, System.EventArgs e)
        {
            // Each press flips the pause state.
            if (SellPageAppPhoneViewModel.PauseTimer)
            {
                SellPageAppPhoneViewModel.PauseTimer = false;
            }
            else
            {
                SellPageAppPhoneViewModel.PauseTimer = true;
            }
        }

        void BtnPlay_Clicked(object sender, System.EventArgs e)
        {
            SellPageAppPhoneViewModel.StaticMethods.StartTimerSell();
        }

        void BtnClose_Clicked(object sender, System.EventArgs e)
        {
            // Only raises a flag; closing is left to whoever watches it.
            SellPageAppPhoneViewModel.closeApp = true;
        }

        void BtnLogout_Clicked(object sender, System.EventArgs e)
        {
            // Only raises a flag; logging out is left to whoever watches it.
            SellPageAppPhoneViewModel.logoutApp = true;
        }
    }
}
