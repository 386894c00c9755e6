// Stand-in for the Forms Android platform's alert, action-sheet and prompt dialogs: printed, and answered from a queue a test may fill.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class Dialogs
    {
        static readonly object subscriber = new object();
        static bool subscribed;

        /// <summary>
        /// The next answers, taken one per dialog: a bool for an alert (true = accept), the chosen
        /// button's text for an action sheet, the typed text for a prompt. Nothing queued = cancel.
        /// </summary>
        public static readonly Queue<object> Answers = new Queue<object>();

        /// <summary>Every alert shown, in order.</summary>
        public static readonly List<(string Title, string Message)> Alerts = new List<(string Title, string Message)>();

        internal static void Subscribe()
        {
            if (subscribed)
                return;
            subscribed = true;
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) =>
            {
                lock (Alerts)
                    Alerts.Add((args.Title, args.Message));
                bool result = Next(out var answer) && (answer is bool b ? b : Equals(answer, args.Accept));
                Console.WriteLine($"[alert] {args.Title}: {args.Message} [{string.Join("|", new[] { args.Accept, args.Cancel }.Where(x => x != null))}] -> {result}");
                args.SetResult(result);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) =>
            {
                string result = Next(out var answer) ? answer as string : args.Cancel;
                var buttons = new[] { args.Destruction }.Concat(args.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { args.Cancel }).Where(x => x != null);
                Console.WriteLine($"[actionsheet] {args.Title} [{string.Join("|", buttons)}] -> {result}");
                args.SetResult(result);
            });
            MessagingCenter.Subscribe<Page, PromptArguments>(subscriber, Page.PromptSignalName, (page, args) =>
            {
                string result = Next(out var answer) ? answer as string : null;
                Console.WriteLine($"[prompt] {args.Title}: {args.Message} [{args.Accept}|{args.Cancel}] -> {result ?? "(cancel)"}");
                args.SetResult(result);
            });
        }

        static bool Next(out object answer)
        {
            lock (Answers)
            {
                answer = Answers.Count > 0 ? Answers.Dequeue() : null;
                return answer != null;
            }
        }
    }
}
