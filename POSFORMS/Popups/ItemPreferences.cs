namespace POS_FORMS.Popups
{
    /// <summary>
    /// Mutable pair of a name and flag; defaults are null and false.
    /// </summary>
    public class ItemPreferences
    {
        public string Name { get; set; }
        public bool Use { get; set; }
    }
}
