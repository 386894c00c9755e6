namespace POS_FORMS
{
    public static class Extentions
    {
        /// <summary>
        /// "juan perez" gives "Juan perez".
        /// </summary>
        public static string UpperCaseFirstCharacter(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            return char.ToUpper(text[0]) + text.Substring(1);
        }
    }
}
