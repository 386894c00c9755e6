namespace POS_FORMS.Renderers
{
    /// <summary>
    /// Direction in which a GradientLayout's colours follow one another (read by a platform
    /// renderer).
    /// </summary>
    public enum GradientColorStackMode
    {
    }
}
