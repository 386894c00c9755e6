namespace POS_FORMS
{
    /// <summary>
    /// Schema version written at creation.
    /// </summary>
    public class dbVersion
    {
        public int Mayor { get; set; }
        public int Minor { get; set; }
        public int Build { get; set; }
        public int Revision { get; set; }
    }
}
