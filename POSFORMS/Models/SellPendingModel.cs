/*
 * Carries a pending sale: its code, client, note and list of inventory items.
 */
using System.Collections.Generic;

namespace POS_FORMS.Models
{
    public class SellPendingModel
    {
        public string venta_code { get; set; }
        public Clients client { get; set; }
        public string note { get; set; }
        public List<Inventario> items { get; set; }
    }
}
