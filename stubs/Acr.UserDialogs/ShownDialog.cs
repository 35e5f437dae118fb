// Stand-in for the dialogs Acr.UserDialogs draws on Android: what the screen stand-in shows and
// how the user answers (Choose an option, Enter prompt text).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public abstract class ShownDialog
    {
        internal ShownDialog(string kind, string title, string message)
        {
            Kind = kind;
            Title = title;
            Message = message;
        }

        /// <summary>"alert", "actionsheet", "prompt" or "progress".</summary>
        public string Kind { get; }
        public virtual string Title { get; }
        public string Message { get; }
        public abstract IReadOnlyList<string> Options { get; }
        public virtual string Text => null;
        public virtual string Placeholder => null;
        /// <summary>
        /// Always 0 here, because ProgressDialog does not override it and IProgressDialog has no
        /// percent to set, unlike the library's PercentComplete.
        /// </summary>
        public virtual int Percent => 0;

        /// <summary>Closes the dialog with the option the user picked and runs its action.</summary>
        public void Choose(string option)
        {
            if (!Options.Contains(option))
                throw new ArgumentException($"The {Kind} dialog has no option \"{option}\".", nameof(option));
            if (!UserDialogs.Remove(this))
                throw new InvalidOperationException($"The {Kind} dialog is no longer open.");
            Answer(option);
        }

        /// <summary>Types text into a prompt; its validation runs as on each key press.</summary>
        public virtual void Enter(string text)
        {
            throw new InvalidOperationException($"A {Kind} dialog takes no text.");
        }

        internal abstract void Answer(string option);
    }

    internal sealed class AlertDialog : ShownDialog
    {
        private readonly string _okText;
        private readonly TaskCompletionSource<bool> _done;

        public AlertDialog(string title, string message, string okText, TaskCompletionSource<bool> done)
            : base("alert", title, message)
        {
            _okText = okText;
            _done = done;
        }

        public override IReadOnlyList<string> Options => new[] { _okText };

        internal override void Answer(string option)
        {
            _done?.TrySetResult(true);
        }
    }

    internal sealed class ActionSheetDialog : ShownDialog
    {
        private readonly List<KeyValuePair<string, Action>> _options;
        private readonly string _cancelText;

        public ActionSheetDialog(ActionSheetConfig config)
            : base("actionsheet", config.Title, null)
        {
            _options = config.Options.ToList();
            _cancelText = config.CancelText;
        }

        public override IReadOnlyList<string> Options
        {
            get
            {
                var texts = _options.Select(o => o.Key).ToList();
                if (_cancelText != null)
                    texts.Add(_cancelText);
                return texts;
            }
        }

        internal override void Answer(string option)
        {
            // The cancel button (added last) has no action; an option text equal to it runs the
            // option's own action.
            foreach (var entry in _options)
            {
                if (entry.Key == option)
                {
                    entry.Value?.Invoke();
                    return;
                }
            }
        }
    }

    internal sealed class PromptDialog : ShownDialog
    {
        private readonly PromptConfig _config;
        private string _text = string.Empty;
        private bool _valid = true;

        public PromptDialog(PromptConfig config)
            : base("prompt", config.Title, config.Message)
        {
            _config = config;
            // Validation runs for the empty input the dialog opens with.
            Validate();
        }

        public override string Text => _text;

        public override IReadOnlyList<string> Options
        {
            get
            {
                var texts = new List<string>();
                if (_valid)
                    texts.Add(_config.OkText);
                texts.Add(_config.CancelText);
                return texts;
            }
        }

        public override void Enter(string text)
        {
            text = text ?? string.Empty;
            // A number keyboard types digits only.
            if (_config.InputType == InputType.Number)
                text = new string(text.Where(char.IsDigit).ToArray());
            _text = text;
            Validate();
        }

        private void Validate()
        {
            if (_config.OnTextChanged == null)
            {
                _valid = true;
                return;
            }
            var args = new PromptTextChangedArgs(_text);
            _valid = false;
            _config.OnTextChanged(args);
            _valid = args.IsValid;
        }

        internal override void Answer(string option)
        {
            var ok = _valid && option == _config.OkText;
            _config.OnAction?.Invoke(new PromptResult(ok, _text));
        }
    }

    internal sealed class ProgressDialog : ShownDialog, IProgressDialog
    {
        private volatile string _title;
        private volatile bool _showing;

        public ProgressDialog(string title)
            : base("progress", title, null)
        {
            _title = title;
        }

        public override string Title => _title;

        string IProgressDialog.Title
        {
            get => _title;
            set => _title = value;
        }

        public bool IsShowing => _showing;

        /// <summary>
        /// With no options, Choose on a progress dialog always throws and only Hide closes it,
        /// while the library can show a cancel button, which ProgressDialogConfig here has no
        /// member for.
        /// </summary>
        public override IReadOnlyList<string> Options => Array.Empty<string>();

        public void Show()
        {
            _showing = true;
            UserDialogs.Add(this);
        }

        public void Hide()
        {
            _showing = false;
            UserDialogs.Remove(this);
        }

        internal override void Answer(string option)
        {
        }
    }
}
