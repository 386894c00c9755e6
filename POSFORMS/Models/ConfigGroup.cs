/*
 * An ItemConfig list with a heading; Groups returns this same list.
 */
using System.Collections.Generic;

namespace POS_FORMS.Models
{
    public class ConfigGroup : List<ItemConfig>
    {
        public string Heading { get; set; }
        public List<ItemConfig> Groups { get { return this; } }
    }

}
