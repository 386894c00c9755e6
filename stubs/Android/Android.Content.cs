// Stand-in for Mono.Android's Android.Content (no device): contexts, intents and the head's bundled assets.
using System;
using System.IO;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    public class Context
    {
        public virtual AssetManager Assets { get; } = new AssetManager();
    }

    [Flags]
    public enum ActivityFlags
    {
        SingleTop = 0x20000000,
    }

    public class Intent
    {
        /// <summary>
        /// The packageContext argument is ignored in this stub, where Android uses its package
        /// together with the type to name the target component.
        /// </summary>
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        internal Type Component { get; }

        internal ActivityFlags Flags { get; private set; }

        public Bundle Extras { get; private set; }

        public Intent PutExtras(Bundle extras)
        {
            Extras ??= new Bundle();
            Extras.PutAll(extras);
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
    }
}

namespace Android.Content.Res
{
    /// <summary>The head's bundled assets: the files under its Assets folder, copied beside its assembly.</summary>
    public class AssetManager
    {
        internal static string Folder = Path.Combine(AppContext.BaseDirectory, "Assets");

        /// <summary>
        /// A missing asset throws System.IO.FileNotFoundException in this stub, where Android
        /// throws Java.IO.FileNotFoundException.
        /// </summary>
        public AssetFileDescriptor OpenFd(string fileName)
        {
            var path = Path.Combine(Folder, fileName);
            if (!File.Exists(path))
                throw new FileNotFoundException(fileName, path);
            return new AssetFileDescriptor(new Java.IO.FileDescriptor(path), 0, new FileInfo(path).Length);
        }
    }

    public class AssetFileDescriptor
    {
        internal AssetFileDescriptor(Java.IO.FileDescriptor fileDescriptor, long startOffset, long length)
        {
            FileDescriptor = fileDescriptor;
            StartOffset = startOffset;
            Length = length;
        }

        public Java.IO.FileDescriptor FileDescriptor { get; }
        public long StartOffset { get; }
        public long Length { get; }

        /// <summary>Nothing is held open here: the descriptor only names the asset's file.</summary>
        public void Close()
        {
        }
    }
}

namespace Java.IO
{
    public class FileDescriptor
    {
        internal FileDescriptor(string path)
        {
            Path = path;
        }

        internal string Path { get; }
    }
}
