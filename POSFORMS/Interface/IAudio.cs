namespace POS_FORMS.Interface
{
    /// <summary>
    /// Plays a sound bundled with the app, by file name.
    /// </summary>
    public interface IAudio
    {
        void PlayAudioFile(string fileName);
    }
}
