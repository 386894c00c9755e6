/*
 * Plain data carrier pairing a help entry's title with its description.
 */
namespace POS_FORMS.Models
{
    public class HelpItem
    {
        public string Title { get; set; }
        public string Description { get; set; }

    }
}
