/*
 * Supplies the fixed list of payment-method codes, each pairing a two-digit string key with a
 * Spanish description, for pickers or lookups in invoicing code. MetogoPago is a plain holder, and
 * CatalogoMetodosPago.Catalogo builds the whole list on demand. There is no shared state, so
 * nothing needs to be called first.
 */
using System.Collections.Generic;

namespace POS_FORMS.Factura
{
    /// <summary>
    /// Plain data holder for one catalog entry. Both properties are settable, so a caller can
    /// change an entry it received without touching what later calls return.
    /// </summary>
    public class MetogoPago
    {
        /// <summary>
        /// The key is a zero-padded string, so a lookup for "1" finds nothing and only "01"
        /// matches. Always compare against the padded form.
        /// </summary>
        public string Clave { get; set; }
        public string Descripcion { get; set; }
    }
    public static class CatalogoMetodosPago
    {
        /// <summary>
        /// Builds a new list and new entries on every call, so changes a caller makes to the result
        /// never reach later callers. Entries come in ascending key order, 01 to 17 and then 98 and
        /// 99.
        /// </summary>
        public static List<MetogoPago> Catalogo()
        {
            return new List<MetogoPago>()
            {
               new MetogoPago()
               {
                    // Key 01 sits at index 0, but after 17 the keys no longer follow the index
                    // plus one, so look entries up by Clave rather than by position.
                    Clave="01",
                    Descripcion="Efectivo"
               },
                new MetogoPago()
                {
                     Clave="02",
                     Descripcion ="Cheque"
                },
                new MetogoPago()
                {
                     Clave="03",
                     Descripcion ="Transferencia"
                },
                new MetogoPago()
                {
                     Clave="04",
                     Descripcion ="Tarjetas de crédito"
                },
                new MetogoPago()
                {
                     Clave="05",
                     Descripcion ="Monederos electrónicos"
                },
                new MetogoPago()
                {
                     Clave="06",
                     Descripcion ="Dinero electrónico"
                },
                new MetogoPago()
                {
                     Clave="07",
                     Descripcion="Tarjetas digitales"
                },
                new MetogoPago()
                {
                     Clave="08",
                     Descripcion ="Vales de despensa"
                },
                new MetogoPago()
                {
                     Clave="09",
                     Descripcion="Bienes"
                },
                new MetogoPago()
                {
                     Clave="10",
                     Descripcion="Servicio"
                },
                new MetogoPago()
                {
                     Clave="11",
                     Descripcion="Por cuenta de tercero"
                },
                new MetogoPago()
                {
                     Clave="12",
                     Descripcion="Dación en pago"
                },
                new MetogoPago()
                {
                     Clave="13",
                     Descripcion="Pago por subrogación"
                },
                new MetogoPago()
                {
                     Clave="14",
                     Descripcion="Pago por consignación"
                },
                new MetogoPago()
                {
                     Clave="15",
                     Descripcion="Condonación"
                },
                new MetogoPago()
                {
                     Clave="16",
                     Descripcion="Cancelación"
                },
                new MetogoPago()
                {
                     Clave="17",
                     Descripcion="Compensación"
                },
                new MetogoPago()
                {
                     Clave="98",
                     Descripcion="NA"
                },
                new MetogoPago()
                {
                     Clave="99",
                     Descripcion="Otros"
                }

            };
        }
    }
}
