// Stand-in for Mono.Android's Android.App (no device): activities are created and run in this process, as the OS would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.App
{
    public class Activity : Context
    {
        public Intent Intent { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        public void StartActivity(Intent intent)
        {
            HomeScreen.Start(intent);
        }

        internal void RunCreate() => OnCreate(null);

        internal void RunResume() => OnResume();
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Context();
    }

    /// <summary>
    /// The launcher's part: starts a head's MainLauncher activity as a tap on its icon does, then
    /// runs each activity it starts, one after the other, as the OS's main loop would.
    /// </summary>
    public static class HomeScreen
    {
        static readonly Queue<Intent> pending = new Queue<Intent>();
        static bool running;

        /// <summary>Starts the activity of <paramref name="head"/> marked [Activity(MainLauncher = true)] and returns it.</summary>
        public static Activity Launch(Assembly head)
        {
            var type = head.GetTypes().Single(t => typeof(Activity).IsAssignableFrom(t)
                && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            AssetManager.Folder = Path.Combine(Path.GetDirectoryName(head.Location), "Assets");
            // An installed app always has its files folder (.NET answers "" for it while $HOME/Documents is missing).
            Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
            Activity launched = null;
            Start(new Intent(Application.Context, type), a => launched = a);
            return launched;
        }

        internal static void Start(Intent intent, Action<Activity> created = null)
        {
            lock (pending)
            {
                pending.Enqueue(intent);
                if (running)
                    return;
                running = true;
            }
            try
            {
                while (true)
                {
                    Intent next;
                    lock (pending)
                    {
                        if (pending.Count == 0)
                            return;
                        next = pending.Dequeue();
                    }
                    var activity = (Activity)Activator.CreateInstance(next.Component);
                    activity.Intent = next;
                    created?.Invoke(activity);
                    created = null;
                    Console.WriteLine("[activity] " + next.Component.FullName);
                    activity.RunCreate();
                    activity.RunResume();
                }
            }
            finally
            {
                lock (pending)
                {
                    pending.Clear();
                    running = false;
                }
            }
        }
    }
}
