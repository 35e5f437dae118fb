// Stand-in for Acr.UserDialogs' dialog configurations: only the members this app sets.
using System;
using System.Collections.Generic;

namespace Acr.UserDialogs
{
    public class ActionSheetConfig
    {
        internal readonly List<KeyValuePair<string, Action>> Options = new List<KeyValuePair<string, Action>>();
        internal string CancelText;

        public string Title { get; set; }

        public void Add(string text, Action action)
        {
            Options.Add(new KeyValuePair<string, Action>(text, action));
        }

        /// <summary>
        /// Takes only the text here, while the library's SetCancel also takes an action to run on
        /// cancel.
        /// </summary>
        public void SetCancel(string text)
        {
            CancelText = text;
        }
    }

    /// <summary>
    /// Only Number exists here; the library's InputType also has kinds such as Default, Email and
    /// Password.
    /// </summary>
    public enum InputType
    {
        Number
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public InputType InputType { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
        public Action<PromptResult> OnAction { get; set; }
        public Action<PromptTextChangedArgs> OnTextChanged { get; set; }
    }

    public class PromptResult
    {
        internal PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }
        public string Text { get; }
    }

    public class PromptTextChangedArgs
    {
        internal PromptTextChangedArgs(string value)
        {
            Value = value;
        }

        public string Value { get; }
        public bool IsValid { get; set; } = true;
    }

    public class ProgressDialogConfig
    {
        public string Title { get; set; }
        public bool IsDeterministic { get; set; }
        public bool AutoShow { get; set; } = true;
    }
}
