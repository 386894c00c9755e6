namespace POS_FORMS
{
    /// <summary>
    /// Writes an action to the history (Logs), as Globals.Log does.
    /// </summary>
    public static class LOG
    {
        public static void Write(string description, string user)
        {
            Globals.Log(description, user);
        }
    }
}
