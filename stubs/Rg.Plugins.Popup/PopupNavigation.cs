// Stand-in for Rg.Plugins.Popup (not served): the popup stack; the renderer's part (showing, Appearing, Disappearing) is played here.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Rg.Plugins.Popup.Services
{
    public interface IPopupNavigation
    {
        /// <summary>The open popups, the top one last.</summary>
        IReadOnlyList<PopupPage> PopupStack { get; }
        Task PushAsync(PopupPage page, bool animate = true);
        Task PopAsync(bool animate = true);
    }

    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();
    }

    class PopupNavigationImpl : IPopupNavigation
    {
        readonly List<PopupPage> stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => stack.AsReadOnly();

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            var app = Application.Current;
            // Shown over the app: alerts and pushes made from the popup reach the app's main page.
            page.Parent = app;
            ((NavigationProxy)page.Navigation).Inner = app.MainPage.Navigation;
            page.IsPlatformEnabled = true;
            stack.Add(page);
            Console.WriteLine("[popup] +" + page.GetType().FullName);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (stack.Count == 0)
                throw new InvalidOperationException("No Page in PopupStack");
            return RemovePageAsync(stack[stack.Count - 1]);
        }

        internal Task RemovePageAsync(PopupPage page)
        {
            if (!stack.Remove(page))
                throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
            Console.WriteLine("[popup] -" + page.GetType().FullName);
            page.SendDisappearing();
            page.Parent = null;
            return Task.CompletedTask;
        }
    }
}
