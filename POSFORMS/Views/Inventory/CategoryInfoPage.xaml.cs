/*
 * Create-or-edit page for a category, bound to itself so the XAML reads item and tappedColor. The
 * parameterless constructor starts a new category with a random color, while the other loads an
 * existing one and relabels the button for updating. A tapped swatch, the popup picker and the
 * random generator all store a hex string in item.Color and repaint FrameColor from it. onAction
 * checks the name, then onNew or onUpdate asks for confirmation, calls ManagerDB, logs and pops
 * the page.
 */
using System;
using System.Windows.Input;
using POS_FORMS.Popups;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace POS_FORMS.Views.Inventory
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoryInfoPage : ContentPage
    {
        /// <summary>
        /// Raised only by onNew after a successful add, with a null sender and the new category;
        /// updates never raise it.
        /// </summary>
        public EventHandler<Categorias> CallBack;
        ICommand _tappedColor;
        Categorias _item;

        /// <summary>
        /// Set by whichever constructor ran; onAction uses it to choose between update and insert.
        /// </summary>
        bool isEdit;

        public ICommand tappedColor
        {
            get { return _tappedColor; }
            set { _tappedColor = value; }
        }

        public Categorias item
        {
            get { return _item; }
            set { _item = value; }
        }

        public CategoryInfoPage()
        {
            InitializeComponent();
            this.isEdit = false;
            this.item = new Categorias();
            this.tappedColor = new Command(onTappedColor);
            this.onColorRandom();
            // Assigned last, after item and tappedColor exist, so the bindings see both.
            this.BindingContext = this;
        }

        public CategoryInfoPage(Categorias item)
        {
            InitializeComponent();
            this.isEdit = true;
            this.item = item;
            this.Title = item.Name;
            this.tappedColor = new Command(onTappedColor);
            this.BtnAction.Text = "Actualizar";
            // Color.FromHex parses the stored hex string, so item.Color must already hold a hex
            // value.
            this.FrameColor.BackgroundColor = (Color.FromHex(item.Color));
            this.BindingContext = this;
        }

        void onColorRandom()
        {
            //Set color random
            Random rndColor = new Random();
            // The upper bound of Next is exclusive, so each channel is 0 to 254; for example, r =
            // 128 becomes 128 / 255.0 ≈ 0.502.
            int r = rndColor.Next(0, 255);
            int g = rndColor.Next(0, 255);
            int b = rndColor.Next(0, 255);

            Color colorRandom = new Color(r / 255.0, g / 255.0, b / 255.0);
            this.item.Color = colorRandom.ToHexString();
            // The frame is repainted from the stored string, so what is shown matches what will be
            // saved.
            this.FrameColor.BackgroundColor = Color.FromHex(item.Color);
        }

        void onTappedColor(object obj)
        {
            // The command parameter's text is taken as the hex color, for example a swatch's
            // CommandParameter.
            this.item.Color = obj.ToString();
            this.FrameColor.BackgroundColor = (Color.FromHex(item.Color));
        }

        async void onColorSelect(object sender, EventArgs e)
        {
            var picker = new ColorPickerPage(FrameColor.BackgroundColor);
            // The handler is attached before the popup is pushed, so the picked color is written
            // back to the item.
            picker.CallBack += onColorBack;
            await PopupNavigation.Instance.PushAsync(picker);
        }

        void onColorBack(object sender, Object e)
        {
            this.item.Color = e.ToString();
            this.FrameColor.BackgroundColor = Color.FromHex(item.Color);
        }

        async void onAction(object sender, EventArgs e)
        {
            // Only the name is checked; the color is set on every path.
            if (string.IsNullOrEmpty(item.Name))
            {
                await this.DisplayAlert("Categoría", "Debes rellenar todos los datos.", "Ok");
                return;
            }

            // onUpdate and onNew are async void and are not awaited, so onAction returns before
            // they finish.
            if (isEdit)
            {
                this.onUpdate();
            }
            else
            {
                this.onNew();
            }
        }

        async void onUpdate()
        {
            bool confirm = await this.DisplayAlert("Categoría", "¿Está seguro que desea actualizar esta categoría?", "Si", "No");

            if (!confirm)
                return;
            try
            {

                if (ManagerDB.UpdateCategory(this.item))
                {
                    Globals.Log("Se actualizó categoría: " + this.item.Name, Globals.User.Name);

                    await this.Navigation.PopAsync();
                }
                else
                {
                    await this.DisplayAlert("Categoría", "No se pudo agregar la categoría.", "Ok");
                }
            }
            catch
            {
                // Any exception from the database call, the log or navigation lands here and shows
                // this same message.
                await this.DisplayAlert("Error", "El ID de categoría debe ser numérico.", "Ok");
                
            }
        }

        async void onNew()
        {
            bool confirm = await this.DisplayAlert("Categoría", "¿Esta seguro que desea agregar esta categoría?", "Si", "No");

            if (!confirm)
                return;

            try
            {

                if (ManagerDB.CategoryADD(this.item))
                {
                    Globals.Log("Se agregó categoría: " + this.item.Name, Globals.User.Name);
                    if (CallBack != null)
                    {
                        this.CallBack(null, this.item);
                        // Cleared after one call, so the callback fires at most once per page.
                        this.CallBack = null;
                    }
                    await this.Navigation.PopAsync();

                }
                else
                {
                    
                    await this.DisplayAlert("Categoría", "No fue posible agregar la categoría.", "Ok");
                }
            }
            catch
            {
                await this.DisplayAlert("Error", "El ID de categoría debe ser numérico.", "Ok");

            }
        }
    }
}
