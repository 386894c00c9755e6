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
            MediaPlayer player = new MediaPlayer();
            try
            {
                // The file name is resolved inside the bundled assets, not on the device file
                // system.
                var afd = global::Android.App.Application.Context.Assets.OpenFd(fileName);
                // Playback starts only once preparation completes; Prepare runs synchronously, so
                // this fires on that call.
                player.Prepared += (s, e) =>
                {
                    player.Start();
                };
                // The native player is released once the sound has played.
                player.Completion += (s, e) => player.Release();
                player.SetDataSource(afd.FileDescriptor, afd.StartOffset, afd.Length);
                // The player holds its own copy of the data, so the asset's descriptor closes here.
                afd.Close();
                player.Prepare();
            }
            catch
            {
                player.Release();
            }
        }
    }
}
