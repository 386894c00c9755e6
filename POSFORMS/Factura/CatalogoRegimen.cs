/*
 * Supplies the fixed list of fiscal regimes, each with a numeric key, a Spanish description and
 * flags telling which kind of taxpayer it applies to. FiscalRegime holds one entry, and
 * CatalogoRegimen.Catalogo builds the whole list on demand with no shared state. Callers can
 * filter the result by the flags, for example to offer only the regimes that fit a given taxpayer
 * type.
 */
using System.Collections.Generic;

namespace POS_FORMS.Factura
{
    /// <summary>
    /// One regime. Any flag left out of an initializer stays false, and the catalog relies on that
    /// for PuedeTenerISR and IsResico.
    /// </summary>
    public class FiscalRegime
    {
        /// <summary>
        /// The key is numeric, unlike the string keys of the payment catalog, so a lookup compares
        /// ints such as 626, not text.
        /// </summary>
        public int Clave { get; set; }
        public string Descripcion { get; set; }
        /// <summary>
        /// IsFisica and IsMoral are independent. An entry may set both, as 610 and 626 do, so
        /// filtering on one flag does not exclude the other taxpayer type.
        /// </summary>
        public bool IsFisica { get; set; }
        public bool IsMoral { get; set; }
        public bool PuedeTenerISR { get; set; }
        public bool IsResico { get; set; } // = 626
    }
    public static class CatalogoRegimen
    {
        /// <summary>
        /// Returns a new list of 23 entries on each call, in ascending key order. Filtering by
        /// IsFisica yields 15 entries and by IsMoral 10, since two entries count for both.
        /// </summary>
        public static List<FiscalRegime> Catalogo()
        {
            return new List<FiscalRegime>()
            {
               new FiscalRegime()
               {
                   // Only this entry sets PuedeTenerISR, so any check on that flag is true for key
                   // 601 alone.
                   Clave=601, Descripcion="General de Ley Personas Morales",IsFisica=false, IsMoral=true, PuedeTenerISR=true
               },
               new FiscalRegime() { Clave=603, Descripcion="Personas Morales con Fines no Lucrativos", IsFisica=false, IsMoral=true },
               new FiscalRegime() { Clave=605, Descripcion="Sueldos y Salarios e Ingresos Asimilados a Salarios", IsFisica=true, IsMoral=false },
               new FiscalRegime() { Clave=606, Descripcion="Arrendamiento", IsFisica=true, IsMoral=false },
               new FiscalRegime() { Clave=607, Descripcion="Régimen de Enajenación o Adquisición de Bienes", IsFisica=true, IsMoral=false },
               new FiscalRegime() { Clave=608, Descripcion="Demás ingresos", IsFisica=true, IsMoral=false },
               new FiscalRegime() { Clave=609, Descripcion="Consolidación", IsFisica=false, IsMoral=true },
               new FiscalRegime() { Clave=610, Descripcion="Residentes en el Extranjero sin Establecimiento Permanente en México", IsFisica=true, IsMoral=true },
               new FiscalRegime() { Clave=611, Descripcion="Ingresos por Dividendos (socios y accionistas)", IsFisica=true, IsMoral=false },
               new FiscalRegime() { Clave=612, Descripcion="Personas Físicas con Actividades Empresariales y Profesionales", IsFisica=true, IsMoral=false },
               new FiscalRegime() { Clave=614, Descripcion="Ingresos por intereses", IsFisica=true, IsMoral=false },
               new FiscalRegime() { Clave=615, Descripcion="Régimen de los ingresos por obtención de premios", IsFisica=true, IsMoral=false },
               new FiscalRegime() { Clave=616, Descripcion="Sin obligaciones fiscales", IsFisica=true, IsMoral=false },
               new FiscalRegime() { Clave=620, Descripcion="Sociedades Cooperativas de Producción que optan por diferir sus ingresos", IsFisica=false, IsMoral=true },
               new FiscalRegime() { Clave=621, Descripcion="Incorporación Fiscal", IsFisica=true, IsMoral=false },
               new FiscalRegime() { Clave=622, Descripcion="Actividades Agrícolas, Ganaderas, Silvícolas y Pesqueras", IsFisica=false, IsMoral=true },
               new FiscalRegime() { Clave=623, Descripcion="Opcional para Grupos de Sociedades", IsFisica=false, IsMoral=true },
               new FiscalRegime() { Clave=624, Descripcion="Coordinados", IsFisica=false, IsMoral=true },
               new FiscalRegime() { Clave=625, Descripcion="Régimen de las Actividades Empresariales con ingresos a través de Plataformas Tecnológicas", IsFisica=true, IsMoral=false },
               new FiscalRegime() { Clave=626, Descripcion="Régimen Simplificado de Confianza", IsFisica=true, IsMoral=true, IsResico=true },
               new FiscalRegime() { Clave=628, Descripcion="Hidrocarburos", IsFisica=false, IsMoral=true },
               new FiscalRegime() { Clave=629, Descripcion="De los Regímenes Fiscales Preferentes y de las Empresas Multinacionales", IsFisica=true, IsMoral=false },
               new FiscalRegime() { Clave=630, Descripcion="Enajenación de acciones en bolsa de valores", IsFisica=true, IsMoral=false }
            };
        }
    }
}
