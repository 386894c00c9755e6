/*
 * Turns bound model values into display text, colours and images for Xamarin.Forms bindings. Most
 * converters are one-way and throw NotSupportedException from ConvertBack; only ColorHexConvert
 * and StringToNullableIntConverter read values back. Numeric inputs go through System.Convert, so
 * a null value counts as 0 and a non-numeric string throws. Index-to-name lookups share
 * UserAccessConvert.NameAt, which bounds the index, while NoteStatusColorConverter indexes its own
 * colour table the same way.
 */
using System;
using System.Globalization;
using System.Linq;
using POS_FORMS.Models;
using Xamarin.Forms;

namespace POS_FORMS.Dictionary
{
    /// <summary>
    /// "#RRGGBB" text to a colour; an empty value gives grey.
    /// </summary>
    public class ColorHexConvert : IValueConverter
    {
        /// <summary>
        /// A value that is not a string is treated like an empty one and also gives grey.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var hex = value as string;
            return string.IsNullOrEmpty(hex) ? Color.Gray : Color.FromHex(hex);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a Color converts back to null.
            return value is Color color ? color.ToHex() : null;
        }
    }

    /// <summary>
    /// An article's stock with its unit; nothing for articles whose stock is not counted. The
    /// parameter is the label, whose row holds the article.
    /// </summary>
    public class ArticleUnitsConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The article comes from the parameter's BindingContext, not from the bound value; if
            // the parameter is not a BindableObject or its context is not an Inventario, item
            // stays null and the stock is still formatted.
            var item = (parameter as BindableObject)?.BindingContext as Inventario;
            // Only an article known not to be counted returns empty text; a null item falls
            // through to formatting.
            if (item != null && !item.Inventariar)
                return string.Empty;

            // A null stock counts as 0, so an unset value shows as "0 pz" or "0 Kg".
            var units = System.Convert.ToDecimal(value ?? 0m);
            // With no article the cast uses 0, and any unit other than Kilos, Litros or Metros
            // takes the default branch.
            switch ((TypeUnits)(item?.TypeUnit ?? 0))
            {
                // "0.###" keeps up to three decimals and drops trailing zeros: 1.5 becomes "1.5
                // Kg" and 2 becomes "2 Kg".
                case TypeUnits.Kilos: return units.ToString("0.###") + " Kg";
                case TypeUnits.Litros: return units.ToString("0.###") + " Lt";
                case TypeUnits.Metros: return units.ToString("0.##") + " cm";
                // Counted pieces keep up to two decimals, so 3 shows as "3 pz" and 2.5 as "2.5
                // pz".
                default: return units.ToString("0.##") + " pz";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// A price as currency text.
    /// </summary>
    public class ItemPriceConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // string.Format with no provider formats with the current culture, not the culture
            // argument.
            return string.Format("{0:C}", System.Convert.ToDecimal(value ?? 0m));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// A cart line's total (Price) less its discount (Descuento), as currency text.
    /// </summary>
    public class ItemPriceWithDiscountConvert : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing or null entry counts as 0, so binding only the price shows it unchanged;
            // price 100 and discount 15 format 85 as currency.
            decimal price = values.Length > 0 && values[0] != null ? System.Convert.ToDecimal(values[0]) : 0;
            decimal discount = values.Length > 1 && values[1] != null ? System.Convert.ToDecimal(values[1]) : 0;
            return string.Format("{0:C}", price - discount);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class TableStatusConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true counts as occupied; null or any other type gives the free colour,
            // the same hex the report rows use for sales, while occupied uses the one for
            // expenses.
            return value is bool bussy && bussy ? Color.FromHex("#FF3B30") : Color.FromHex("#30D058");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class TableStatusStringConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Same test as TableStatusConvert: null or non-bool values read as free.
            return value is bool bussy && bussy ? "Ocupada" : "Libre";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Initials of a name: "Juan Perez" gives "JP".
    /// </summary>
    public class InicialNameConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-string value becomes an empty string, and repeated spaces leave no
            // empty words.
            var words = (value as string ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Only the first two words count: "ana maria lopez" gives "AM", a single word gives
            // one letter and empty text gives "".
            return string.Concat(words.Take(2).Select(w => char.ToUpper(w[0])));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class UserAccessConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is read as an index into Preferences.UserAccess.
            return NameAt(Preferences.UserAccess, value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Negative or too large indexes return empty text; a null value reads as 0 and so returns
        /// the first name.
        /// </summary>
        internal static string NameAt(string[] names, object value)
        {
            int index = System.Convert.ToInt32(value ?? 0);
            return index >= 0 && index < names.Length ? names[index] : string.Empty;
        }
    }

    /// <summary>
    /// Invoice.Paid as its status name (Strings.InvoiceStatus).
    /// </summary>
    public class NoteStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return UserAccessConvert.NameAt(Strings.InvoiceStatus, value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class NoteStatusColorConverter : IValueConverter
    {
        /// <summary>
        /// One colour per status index, starting at 0.
        /// </summary>
        static readonly string[] colors = { "#FF9500", "#30D058", "#FF3B30", "#5856D6", "#007AFE", "#8E8E93" };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int index = System.Convert.ToInt32(value ?? 0);
            // Indexes outside the table fall back to "#000000" instead of throwing.
            return Color.FromHex(index >= 0 && index < colors.Length ? colors[index] : "#000000");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class PayToStringConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only CreditCard and Voucher get their own text; every other value, including null
            // read as 0, shows "Efectivo".
            switch ((PayType)System.Convert.ToInt32(value ?? 0))
            {
                case PayType.CreditCard: return "Tarjeta";
                case PayType.Voucher: return "Vale";
                default: return "Efectivo";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Report rows: sales and payments in green, expenses and purchases in red.
    /// </summary>
    public class ReportColorToConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int type = System.Convert.ToInt32(value ?? 0);
            // Only Compra and Gasto are red; any other type, known or not, is green.
            return type == (int)InvoiceType.Compra || type == (int)InvoiceType.Gasto ? Color.FromHex("#FF3B30") : Color.FromHex("#30D058");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Invoice.UserID (a client's ID) as the client's name.
    /// </summary>
    public class UserIDToNameConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Runs a database lookup on every conversion; a client not returned gives an empty
            // name.
            return ManagerDB.GetClientByID(System.Convert.ToInt32(value ?? 0))?.Name ?? string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// A currency's flag code ("mx") as the image of its flag.
    /// </summary>
    public class FlagConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The image file is the code plus ".png", so "mx" loads "mx.png"; null, empty or
            // non-string values give no image.
            return string.IsNullOrEmpty(value as string) ? null : ImageSource.FromFile(value + ".png");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// A number shown in an Entry and read back: text that is not a number leaves null.
    /// </summary>
    public class StringToNullableIntConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Numbers go to the Entry through ToString, and null stays null.
            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            // Unwraps a nullable target such as int? to int so ChangeType gets a concrete type.
            var type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            // String targets get the text back unchanged, without parsing.
            if (type == typeof(string))
                return text;
            // Parses with the current culture, allowing sign, group separators and a decimal
            // point; empty or non-numeric text returns null.
            if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal number))
                return null;
            // The parsed decimal is converted to the target type, so "12.7" becomes 13 for an int
            // target.
            return System.Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
        }
    }
}
