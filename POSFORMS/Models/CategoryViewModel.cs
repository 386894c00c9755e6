using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace POS_FORMS.Models
{
    public class CategoryViewModel : ObservableObject
    {

        private ObservableListCollection<Categorias> _items = new ObservableListCollection<Categorias>();

        private Command _editCommand;

        private bool _allowOrdering;

        private bool _isEdit;


        public ObservableListCollection<Categorias> Items
        {
            get { return _items; }
            set { SetProperty(ref _items, value); }
        }

        public bool AllowOrdering
        {
            get => _allowOrdering;
            set => SetProperty(ref _allowOrdering, value);
        }

        public ICommand EditCommand
        {
            get => _editCommand;
        }



        public CategoryViewModel()
        {
            onLoadCategories();
        }

        /// <summary>
        /// async void: exceptions here are not observed by the constructor, and the loading dialog
        /// would stay open if one occurs.
        /// </summary>
        private async void onLoadCategories()
        {
            Globals.Dialog.ShowLoading("Cargando Categorias...");
            await Task.Delay(100);

            // EditCommand is null until this runs; setting it notifies the bindings that read it
            // before the delay.
            SetProperty(ref _editCommand, new Command(() =>
            {
                AllowOrdering = !AllowOrdering;

            }), nameof(EditCommand));

            Items = new ObservableListCollection<Categorias>(ManagerDB.GetCategorias());
            // On every reorder, positions are renumbered from 1 in list order and each category is
            // written back, e.g. three items become 1, 2, 3.
            Items.OrderChanged += (sender, e) =>
            {
                int i = 1;
                foreach (var item in _items)
                {
                    item.Position = i++;
                    ManagerDB.UpdateCategory(item);
                }
            };
            Globals.Dialog.HideLoading();
        }

        public void Reload()
        {
            // Update is not awaited; Items may be refilled after Reload returns.
            Update().ConfigureAwait(false);
        }

        private async Task Update()
        {
            // The collection is refilled, not replaced, so it keeps its OrderChanged handler and
            // reordering after a reload is still saved.
            Items.Clear();
            foreach (var item in ManagerDB.GetCategorias())
                Items.Add(item);
        }
    }

}
