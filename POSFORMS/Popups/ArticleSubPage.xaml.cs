/*
 * Popup page that creates or edits an inventory article tied to a parent record. The constructor
 * picks add or edit mode from whether an item was passed, labels the action button to match, and
 * binds the page to itself so the XAML can reach owner and item. The button handler links the item
 * to the owner's Id and requires a description. It then updates or inserts through ManagerDB. On
 * success it closes the popup and passes the saved item to CallBack.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArticleSubPage : Rg.Plugins.Popup.Pages.PopupPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Called only after a successful save, with a null sender and the saved item, and only
        /// after the popup has been popped.
        /// </summary>
        public EventHandler<object> CallBack;

        Inventario _owner;
        public Inventario owner
        {
            get { return _owner; }
            set
            {
                _owner = value;
                this.OnPropertyChanged(nameof(owner));
            }
        }

        Inventario _item;
        public Inventario item
        {
            get { return _item; }
            set
            {
                _item = value;
                this.OnPropertyChanged(nameof(item));
            }
        }

        bool isEdit = false;

        /// <summary>
        /// A null item selects add mode, and a fresh Inventario is created so the bindings always
        /// have a target object.
        /// </summary>
        public ArticleSubPage (Inventario owner, Inventario item = null)
		{
			InitializeComponent ();
            this.owner = owner;
            this.item = item;
            if (this.item == null)
            {
                this.item = new Inventario();
                isEdit = false;
                this.BtnAction.Text = "Agregar Artículo";
            }
            else
            {
                isEdit = true;
                this.BtnAction.Text = "Actualizar Artículo";
            }
            // Set after item is resolved, so the first binding pass sees the final object rather
            // than null.
            this.BindingContext = this;
        }

        async void onAddItem(object sender, EventArgs e)
        {
            this.item.Category = this.item.Category;
            // Each save copies the owner's Id into Child, so a null owner throws here before any
            // validation.
            this.item.Child = this.owner.Id;
            if(string.IsNullOrEmpty(this.item.Description))
            {
                await this.DisplayAlert("Requerido", "Debes colocar una descripción del producto", "Ok");
                return;
            }

            if (isEdit)
            {
                if (ManagerDB.UpdateArticulo(this.item))
                {
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                    if (this.CallBack != null)
                    {
                        this.CallBack.Invoke(null, this.item);
                    }
                }
                else
                {
                    await this.DisplayAlert("Error", "no fue posible actualizar el artículo", "Ok");
                }
            }
            else
            {
                // New ids are the highest stored id plus one; for example, a last id of 41 gives
                // 42.
                this.item.ItemID = ManagerDB.GetInvenaryLastID() + 1;
                if (ManagerDB.ArticuloADD(this.item))
                {
                    await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                    if (this.CallBack != null)
                    {
                        this.CallBack.Invoke(null, this.item);
                    }
                }
                else
                {
                    await this.DisplayAlert("Error", "No fue posible agregar el artículo", "Ok");
                }
            }
            
        }
    }
}
