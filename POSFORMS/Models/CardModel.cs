/*
 * Declares an internal class with no members, fields or methods.
 */
namespace POS_FORMS.Models
{
    class CardModel
    {
    }
}
