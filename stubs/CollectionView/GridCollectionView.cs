// Stand-in for AiForms.CollectionView (not served): a ListView whose tile size is kept; laying the tiles out in columns is the renderer's.
using Xamarin.Forms;

namespace AiForms.Renderers
{
    public class GridCollectionView : ListView
    {
        public static readonly BindableProperty ColumnWidthProperty =
            BindableProperty.Create(nameof(ColumnWidth), typeof(double), typeof(GridCollectionView), 0d);

        public static readonly BindableProperty ColumnHeightProperty =
            BindableProperty.Create(nameof(ColumnHeight), typeof(double), typeof(GridCollectionView), 0d);

        /// <summary>Width of a tile.</summary>
        public double ColumnWidth
        {
            get { return (double)GetValue(ColumnWidthProperty); }
            set { SetValue(ColumnWidthProperty, value); }
        }

        /// <summary>Height of a tile; up to 5 it is a ratio of the width.</summary>
        public double ColumnHeight
        {
            get { return (double)GetValue(ColumnHeightProperty); }
            set { SetValue(ColumnHeightProperty, value); }
        }
    }

    /// <summary>The cell of a GridCollectionView item template.</summary>
    public class ContentCell : ViewCell
    {
    }
}
