// Stand-in for Acr.UserDialogs (not served): the loading indicator and toasts are a screen, so each is printed as a line.
using System;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        /// <summary>True between ShowLoading and HideLoading.</summary>
        bool IsLoading { get; }
        void ShowLoading(string title = null);
        void HideLoading();
        IDisposable Toast(string message);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new ConsoleUserDialogs();
    }

    class ConsoleUserDialogs : IUserDialogs
    {
        readonly object gate = new object();

        public bool IsLoading { get; private set; }

        public void ShowLoading(string title = null)
        {
            lock (gate)
            {
                IsLoading = true;
                Console.WriteLine("[Cargando] " + (title ?? ""));
            }
        }

        public void HideLoading()
        {
            lock (gate)
            {
                // Nothing showing: nothing to hide.
                if (!IsLoading)
                    return;
                IsLoading = false;
                Console.WriteLine("[Cargando] (oculto)");
            }
        }

        public IDisposable Toast(string message)
        {
            Console.WriteLine("[Toast] " + message);
            return new ToastHandle(message);
        }

        class ToastHandle : IDisposable
        {
            string message;

            public ToastHandle(string message)
            {
                this.message = message;
            }

            // Dismisses the toast early; a printed line has nothing left to remove.
            public void Dispose()
            {
                message = null;
            }
        }
    }
}
