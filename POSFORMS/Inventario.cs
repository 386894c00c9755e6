/*
 * Holds one inventory record as a sqlite-net table row that can also be data-bound. Codigo, Price,
 * Mayoreo, Units and Descuento raise PropertyChanged through OnPropertyChanged when set, while the
 * other properties are plain auto-properties that change without notice. Copy fills an instance
 * from any object by matching public member names, and because it assigns through the setters,
 * copying also fires those five notifications.
 */
using System;
using SQLite;
using System.ComponentModel;
using System.Reflection;

namespace POS_FORMS
{
    public class Inventario: INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the notifying properties; writing them directly skips
        /// PropertyChanged, so bound views would not refresh.
        /// </summary>
        private decimal _units;
        private decimal _price;
        private decimal _mayoreo;
        private string _codigo;

        public event PropertyChangedEventHandler PropertyChanged;

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int ItemID { get; set; }
        public string Codigo {
            get { return _codigo; }
            set
            {
                _codigo = value;
                OnPropertyChanged("Codigo");
            }
        }
        public int Category { get; set; }
        public int Child { get; set; }
        public string Description { get; set; }
        public decimal Price {
            get { return _price; }
            set {
                _price = value;
                OnPropertyChanged("Price");
            }
        }
        public decimal Mayoreo {
            get { return _mayoreo; }
            set
            {
                _mayoreo = value;
                OnPropertyChanged("Mayoreo");
            }
        }
        public int MinUnits { get; set; }
        public decimal Units {
            get { return _units; }
            set
            {
                _units = value;
                OnPropertyChanged("Units");
            }
        }
        public decimal PriceUnit { get; set; }
        public decimal Iva { get; set; }
        public decimal Ieps { get; set; }
        public string ClaveProdServ { get; set; }
        public string ClaveUnidad { get; set; }
        public string SatUnidad { get; set; }
        public string SatDescripcion { get; set; }
        public bool Inventariar { get; set; }
        public bool AutoDelete { get; set; }
        public decimal Count { get; set; }
        public int TypeImpuesto { get; set; }
        public int TypeUnit { get; set; }
        public decimal UnitPeso { get; set; }
        public string Nota { get; set; }
        /// <summary>
        /// Backing store for Descuento, declared as a private auto-property; Copy's GetProperties
        /// only returns public properties, so this value arrives through Descuento.
        /// </summary>
        private decimal _descuento { get; set; }
        public decimal Descuento
        {
            get { return _descuento; }
            set
            {
                _descuento = value;
                OnPropertyChanged("Descuento");
            }
        }

        /// <summary>
        /// Lists only a subset of the columns; Mayoreo, Descuento, Ieps and the Sat/Clave fields do
        /// not appear.
        /// </summary>
        public override string ToString() {
            return String.Format("[Inventario: Id={0}, ItemID={1}, Codigo={2}, Category={3}, Description={4}, price={5}, MinUnits={6}, Units={7}, PriceUnit={8}, Iva={9}, Inventariar={10}, Count={11}, TypeImpuesto={12}, Nota={13}]", Id, ItemID, Codigo, Category, Description, Price, MinUnits, Units, PriceUnit, Iva, Inventariar, Count, TypeImpuesto, Nota);
        }

        public Inventario()
        {
        }

        /// <summary>
        /// Returns at once for null. Public fields are copied first, then public properties, each
        /// onto the member of this type with the same name; names without a match are skipped. A
        /// name match with an incompatible type makes SetValue throw, and any members copied before
        /// that point stay changed.
        /// </summary>
        public void Copy(object src)
        {
            if (src == null) return;
            Type ts = src.GetType();
            Type td = GetType();
            FieldInfo[] fsrc = ts.GetFields();
            foreach (var fs in fsrc)
            {
                FieldInfo fd = td.GetField(fs.Name);
                if (fd != null)
                    fd.SetValue(this, fs.GetValue(src));
            }
            var psrc = ts.GetProperties();
            foreach (var ps in psrc)
            {
                PropertyInfo pd = td.GetProperty(ps.Name);
                if (pd != null)
                    pd.SetValue(this, ps.GetValue(src, null), null);
            }
        }

        protected void OnPropertyChanged(string name)
        {
            // Copies the delegate to a local so that a handler removed on another thread between
            // the null check and the call cannot cause a NullReferenceException.
            PropertyChangedEventHandler changed = PropertyChanged;
            if (changed != null)
            {
                changed(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
