using POS_FORMS.ViewModels.Client;
using System;
using System.ComponentModel;

using Acr.UserDialogs;
using POS_FORMS.Abstracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Client
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientInfoPage : ContentPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Null when BindingContext is anything other than a ClientInfoViewModel; the constructor
        /// sets it before the pickers read from it.
        /// </summary>
        ClientInfoViewModel ViewModel => BindingContext as ClientInfoViewModel;
        private string _btnText;
        public string BtnText
        {
            set
            {
                // A null assignment is ignored, so BtnText keeps its previous value and no change
                // notification is raised.
                if (value != null)
                {
                    _btnText = value;
                    OnProperyChanged("BtnText");
                }
            }
            get { return _btnText; }
        }       

        public ClientInfoPage()
        {
            InitializeComponent();

            Title = Texts.cliente.ToUpper();

            // This must be set before the pickers below, because they read UsoCFDI and Regimen
            // through ViewModel.
            BindingContext = new ClientInfoViewModel();

            // When Billing is 0 the action button stays hidden.
            if (Globals.Business.Billing == 0)
            {
                BtnAction.IsVisible = false;
            }

            PickerUsoCFDI.InitPickItemSource<CatalogoModel>(ViewModel.UsoCFDI, "Clave", "Clave", "Descripcion", false, false);
            PickerRegimen.InitPickItemSource<CatalogoModel>(ViewModel.Regimen, "Clave", "Clave", "Descripcion", false, false);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            BtnText = Texts.ok;
        }

        /// <summary>
        /// This hides the PropertyChanged event inherited from BindableObject, so only subscribers
        /// to this event hear about BtnText.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;
        void OnProperyChanged(string property = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }
}
