/*
 * Holds a name and a description as two settable strings.
 */
namespace POS_FORMS.Models
{
    public class EventModel
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
