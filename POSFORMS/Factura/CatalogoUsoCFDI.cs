/*
 * Holds the fixed set of invoice-use codes a receiver may choose, each with a description and
 * flags for which receiver type may use it. Catalogo builds every entry anew on each call, so a
 * caller can filter or change its copy without touching anyone else's. Codes starting with D are
 * open to individuals only; every other code is open to both kinds of receiver. Entries keep a set
 * order, from G through S, for callers that show them in list order.
 */
using System.Collections.Generic;

namespace POS_FORMS.Factura
{
    /// <summary>
    /// Invoice-use entry; isFisica and isMoral mark whether individuals or companies may pick it.
    /// </summary>
    public class MetogoUso
    {
        /// <summary>
        /// Three characters, a letter and two digits, such as "G01".
        /// </summary>
        public string Clave { get; set; }
        /// <summary>
        /// Spanish text given beside the code.
        /// </summary>
        public string Descripcion { get; set; }
        /// <summary>
        /// True on every entry of the catalogue.
        /// </summary>
        public bool isFisica { get; set; }
        /// <summary>
        /// False only for D01 to D10, so filtering on isMoral leaves 13 of the 23 entries.
        /// </summary>
        public bool isMoral { get; set; }
    }
    /// <summary>
    /// Fixed list of invoice-use codes, grouped by letter prefix: G, I, D, P and S.
    /// </summary>
    public static class CatalogoUsoCFDI
    {
        /// <summary>
        /// A fresh list per call; filter on isFisica or isMoral to match the receiver type.
        /// </summary>
        public static List<MetogoUso> Catalogo()
        {            
            // 23 entries: three G, eight I, ten D, then P01 and S01.
            return new List<MetogoUso>()
            {
                new MetogoUso()
                {
                    // The first entry, G01, is open to both receiver types.
                    Clave="G01",
                    Descripcion="Adquisición de mercancias",
                    isFisica=true,
                    isMoral=true
                },
                new MetogoUso()
                {
                    Clave="G02",
                    Descripcion ="Devoluciones, descuentos o bonificaciones",
                    isFisica=true,
                    isMoral=true
                },
                new MetogoUso()
                {
                    Clave="G03",
                    Descripcion="Gastos en general",
                    isFisica=true,
                    isMoral=true
                },
                new MetogoUso()
                {
                    Clave="I01",
                    Descripcion="Construcciones",
                    isFisica=true,
                    isMoral=true
                },
                new MetogoUso()
                {
                    Clave="I02",
                    Descripcion="Mobilario y equipo de oficina por inversiones",
                    isFisica=true,
                    isMoral=true
                },
                new MetogoUso()
                {
                    Clave="I03",
                    Descripcion="Equipo de transporte",
                    isFisica=true,
                    isMoral=true
                },
                new MetogoUso()
                {
                    Clave="I04",
                    Descripcion="Equipo de computo y accesorios",
                    isFisica=true,
                    isMoral=true
                },
                new MetogoUso()
                {
                    Clave="I05",
                    Descripcion="Dados, troqueles, moldes, matrices y herramental",
                    isFisica=true,
                    isMoral=true
                },
                new MetogoUso()
                {
                    Clave="I06",
                    Descripcion="Comunicaciones telefónicas",
                    isFisica=true,
                    isMoral=true
                },
                new MetogoUso()
                {
                    Clave="I07",
                    Descripcion="Comunicaciones satelitales",
                    isFisica=true,
                    isMoral=true
                },
                new MetogoUso()
                {
                    Clave="I08",
                    Descripcion="Otra maquinaria y equipo",
                    isFisica=true,
                    isMoral=true
                },
                new MetogoUso()
                {
                    Clave="D01",
                    Descripcion="Honorarios médicos, dentales y gastos hospitalarios.",
                    isFisica=true,
                    isMoral=false
                },
                new MetogoUso()
                {
                    Clave="D02",
                    Descripcion="Gastos médicos por incapacidad o discapacidad",
                    isFisica=true,
                    isMoral=false
                },
                new MetogoUso()
                {
                    Clave="D03",
                    Descripcion="Gastos funerales.",
                    isFisica=true,
                    isMoral=false
                },
                new MetogoUso()
                {
                    Clave="D04",
                    Descripcion="Donativos.",
                    isFisica=true,
                    isMoral=false
                },
                new MetogoUso()
                {
                    Clave="D05",
                    Descripcion="Intereses reales efectivamente pagados por créditos hipotecarios (casa habitación).",
                    isFisica=true,
                    isMoral=false
                },
                new MetogoUso()
                {
                    Clave="D06",
                    Descripcion="Aportaciones voluntarias al SAR.",
                    isFisica=true,
                    isMoral=false
                },
                new MetogoUso()
                {
                    Clave="D07",
                    Descripcion="Primas por seguros de gastos médicos.",
                    isFisica=true,
                    isMoral=false
                },
                new MetogoUso()
                {
                    Clave="D08",
                    Descripcion="Gastos de transportación escolar obligatoria.",
                    isFisica=true,
                    isMoral=false
                },
                new MetogoUso()
                {
                    Clave="D09",
                    Descripcion="Depósitos en cuentas para el ahorro, primas que tengan como base planes de pensiones.",
                    isFisica=true,
                    isMoral=false
                },
                new MetogoUso()
                {
                    Clave="D10",
                    Descripcion="Pagos por servicios educativos (colegiaturas)",
                    isFisica=true,
                    isMoral=false
                },
                new MetogoUso()
                {
                    Clave="P01",
                    Descripcion="Por definir",
                    isFisica=true,
                    isMoral=true
                },
                new MetogoUso()
                {
                    Clave="S01",
                    Descripcion="Sin Efectos Fiscales",
                    isFisica=true,
                    isMoral=true
                }
            };
        }
    }
}
