// Stand-in for Mono.Android's Android.Media.MediaPlayer: there is no sound device, so playing prints what would sound.
using System;
using System.IO;

namespace Android.Media
{
    public class MediaPlayer
    {
        string source;
        long length;

        public event EventHandler Prepared;
        public event EventHandler Completion;

        public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length)
        {
            source = fd.Path;
            this.length = length;
        }

        public void Prepare()
        {
            if (source == null)
                throw new InvalidOperationException("Prepare called before SetDataSource");
            Prepared?.Invoke(this, EventArgs.Empty);
        }

        public void Start()
        {
            Console.WriteLine($"[sound] {Path.GetFileName(source)} ({length} bytes)");
            // No sound device: the sound has played as soon as it starts.
            Completion?.Invoke(this, EventArgs.Empty);
        }

        public void Release()
        {
            Console.WriteLine($"[sound] player released");
        }
    }
}
