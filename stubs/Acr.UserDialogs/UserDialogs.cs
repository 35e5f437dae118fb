// Stand-in for Acr.UserDialogs' UserDialogs: each dialog stays open (listed in Shown, for the
// screen stand-in) until the user answers through ShownDialog.Choose / Enter.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public class UserDialogs : IUserDialogs
    {
        private static readonly object Gate = new object();
        private static readonly List<ShownDialog> Open = new List<ShownDialog>();

        public static IUserDialogs Instance { get; } = new UserDialogs();

        /// <summary>Open dialogs, oldest first (last = top).</summary>
        public static IReadOnlyList<ShownDialog> Shown
        {
            get { lock (Gate) return Open.ToArray(); }
        }

        /// <summary>Android hands in its activity; the screen stand-in needs nothing from it.</summary>
        public static void Init(object activity)
        {
        }

        /// <summary>Closes every open dialog without answering it (a new start of the app).</summary>
        public static void Reset()
        {
            lock (Gate) Open.Clear();
        }

        internal static void Add(ShownDialog dialog)
        {
            lock (Gate)
            {
                if (!Open.Contains(dialog))
                    Open.Add(dialog);
            }
        }

        internal static bool Remove(ShownDialog dialog)
        {
            lock (Gate) return Open.Remove(dialog);
        }

        public void Alert(string message, string title, string okText)
        {
            Add(new AlertDialog(title, message, okText, null));
        }

        public Task AlertAsync(string message, string title, string okText)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Add(new AlertDialog(title, message, okText, done));
            return done.Task;
        }

        public void ActionSheet(ActionSheetConfig config)
        {
            Add(new ActionSheetDialog(config));
        }

        public void Prompt(PromptConfig config)
        {
            Add(new PromptDialog(config));
        }

        public IProgressDialog Progress(ProgressDialogConfig config)
        {
            var dialog = new ProgressDialog(config.Title);
            if (config.AutoShow)
                dialog.Show();
            return dialog;
        }
    }
}
