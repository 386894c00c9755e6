// Stand-in for the Forms Android renderers' part in a page's life: a page that comes to the front gets IsPlatformEnabled and Appearing, the one it covers Disappearing.
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms.Platform.Android
{
    public static class PageLifecycle
    {
        static readonly ConditionalWeakTable<NavigationPage, object> watched = new ConditionalWeakTable<NavigationPage, object>();

        /// <summary>Brings <paramref name="page"/> to the front: platform-enabled, Appearing, one line printed.</summary>
        public static void Show(Page page)
        {
            if (page == null)
                return;
            page.IsPlatformEnabled = true;
            var front = page;
            if (page is NavigationPage navigation)
            {
                Watch(navigation);
                if (navigation.CurrentPage != null)
                {
                    front = navigation.CurrentPage;
                    front.IsPlatformEnabled = true;
                }
            }
            Console.WriteLine("[page] " + front.GetType().FullName);
            // A NavigationPage passes Appearing on to its current page.
            page.SendAppearing();
        }

        /// <summary>Covers <paramref name="page"/>: Disappearing (passed on to a NavigationPage's current page).</summary>
        public static void Hide(Page page)
        {
            page?.SendDisappearing();
        }

        internal static void Attach(Application app)
        {
            app.PropertyChanging += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Hide(app.MainPage);
            };
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Show(app.MainPage);
            };
            app.ModalPushed += (s, e) =>
            {
                var stack = app.MainPage.Navigation.ModalStack;
                Hide(stack.Count > 1 ? stack[stack.Count - 2] : app.MainPage);
                Show(e.Modal);
            };
            app.ModalPopped += (s, e) =>
            {
                Hide(e.Modal);
                var stack = app.MainPage.Navigation.ModalStack;
                Show(stack.Count > 0 ? stack[stack.Count - 1] : app.MainPage);
            };
        }

        static void Watch(NavigationPage navigation)
        {
            if (watched.TryGetValue(navigation, out _))
                return;
            watched.Add(navigation, null);
            navigation.Pushed += (s, e) =>
            {
                var stack = navigation.Navigation.NavigationStack;
                if (stack.Count > 1)
                    Hide(stack[stack.Count - 2]);
                Show(e.Page);
            };
            navigation.Popped += (s, e) =>
            {
                Hide(e.Page);
                Show(navigation.CurrentPage);
            };
            navigation.PoppedToRoot += (s, e) =>
            {
                Hide(((PoppedToRootEventArgs)e).PoppedPages.LastOrDefault());
                Show(navigation.RootPage);
            };
        }
    }
}
