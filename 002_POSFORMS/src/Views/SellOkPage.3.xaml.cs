using System.ComponentModel;
using Plugin.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using Acr.UserDialogs;
using POS_FORMS.Views.Phone;

namespace POS_FORMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SellOkPage : ContentPage, INotifyPropertyChanged
    {

    }
}
