using Android.App;
using Android.Media;
using POS_FORMS.Interface;

namespace POS_FORMS.Droid.Interface
{
    public class AudioService:IAudio
    {
        public AudioService()
        {
        }

        public void PlayAudioFile(string fileName)
        {
            try
            {
                MediaPlayer player = new MediaPlayer();
                // The file name is resolved inside the bundled assets, not on the device file
                // system.
                var afd = global::Android.App.Application.Context.Assets.OpenFd(fileName);
                // Playback starts only once preparation completes; Prepare runs synchronously, so
                // this fires on that call.
                player.Prepared += (s, e) =>
                {
                    player.Start();
                };
                player.SetDataSource(afd.FileDescriptor, afd.StartOffset, afd.Length);
                player.Prepare();
            }
            catch
            {

            }
        }
    }
}
