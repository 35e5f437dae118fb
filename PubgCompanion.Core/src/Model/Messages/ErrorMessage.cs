/*
 * Messenger message carrying an error description and, optionally, the exception behind it, which
 * is null when omitted.
 */
using MvvmCross.Plugins.Messenger;
using System;

namespace PubgCompanion.Core.Model.Messages
{
    public class ErrorMessage : MvxMessage
    {
        public string Message { get; }
        public Exception Exception { get; }

        public ErrorMessage(object sender, string message, Exception exception = null) : base(sender)
        {
            Exception = exception;
            Message = message;
        }
    }
}
