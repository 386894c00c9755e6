using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Plugin.Bluetooth;
using POS_FORMS;
using POS_FORMS.Bluetooth;
using POS_FORMS.Droid;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace POSFORMS.Tests
{
    /// <summary>
    /// Starts the app as the launcher does, in one data folder (HOME) per test run.
    /// </summary>
    public static class TestApp
    {
        public static string Home { get; private set; }

        [ModuleInitializer]
        internal static void UseOwnHome()
        {
            Home = Path.Combine(Path.GetTempPath(), "posforms-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", Home);
            // The app formats in es-MX on its UI thread; tests continue on pool threads.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("es-MX", true);
        }

        /// <summary>
        /// SplashActivity → MainActivity → App, then waits until the loading page has loaded
        /// the settings and handed over to the sign-in page or the menu.
        /// </summary>
        public static async Task Start(bool freshDatabase = false)
        {
            while (PopupNavigation.Instance.PopupStack.Count > 0)
                await PopupNavigation.Instance.PopAsync();
            Dialogs.Answers.Clear();
            // A new process: no printer connected until the app reconnects it.
            if (Xamarin.Forms.Application.Current != null)
            {
                PageLifecycle.Hide(Xamarin.Forms.Application.Current.MainPage);
                DependencyService.Get<BT>().DROID_device = null;
            }
            using (var bluetooth = CrossBluetooth.Current)
                foreach (var device in await bluetooth.GetPairedDevices())
                    await device.Disconnect();
            if (freshDatabase)
            {
                ManagerDB.Close();
                File.Delete(Preferences.DBFile);
                ManagerDB.Open();
            }
            Globals.Config = null;
            HomeScreen.Launch(typeof(MainActivity).Assembly);
            await Until(() => Globals.Config != null && !(((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage is POS_FORMS.Views.LoadingPage));
        }

        public static async Task Until(Func<bool> condition, int seconds = 10)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("condition not reached");
                await Task.Delay(20);
            }
        }

        /// <summary>
        /// The buttons of a page or view whose text is the one given, as the screen shows them.
        /// </summary>
        public static Button Button(Element root, string text)
        {
            return Descendants(root).OfType<Button>().First(b => b.Text == text);
        }

        public static System.Collections.Generic.IEnumerable<Element> Descendants(Element root)
        {
            foreach (var child in ((IElementController)root).LogicalChildren)
            {
                yield return child;
                foreach (var grandChild in Descendants(child))
                    yield return grandChild;
            }
        }

        public static void Press(Element root, string text)
        {
            ((IButtonController)Button(root, text)).SendClicked();
        }

        /// <summary>
        /// The page in front of the app's navigation.
        /// </summary>
        public static Page Front => ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage;

        /// <summary>
        /// A tap on the row of a list that shows the item, as the screen reports it (the row's
        /// cell is built from the list's template).
        /// </summary>
        public static void Tap(ListView list, object item)
        {
            list.NotifyRowTapped(list.ItemsSource.Cast<object>().ToList().IndexOf(item), null);
        }

        /// <summary>
        /// A tap on a view that answers to a tap gesture.
        /// </summary>
        public static void Tap(View view)
        {
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                tap.SendTapped(view);
        }

        /// <summary>
        /// Chooses a row's context action (swipe or long press) by its text.
        /// </summary>
        public static void ContextAction(ListView list, object item, string text)
        {
            var cell = list.TemplatedItems[list.ItemsSource.Cast<object>().ToList().IndexOf(item)];
            ((IMenuItemController)cell.ContextActions.First(m => m.Text == text)).Activate();
        }

        /// <summary>
        /// Types a search and presses the keyboard's search key.
        /// </summary>
        public static void Search(Element root, string text)
        {
            var bar = Descendants(root).OfType<SearchBar>().First();
            bar.Text = text;
            ((ISearchBarController)bar).OnSearchButtonPressed();
        }
    }
}
