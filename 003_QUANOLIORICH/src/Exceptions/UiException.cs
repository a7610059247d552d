/*
 * Abstract base for exceptions that carry a Title alongside the message. The RimException overload
 * prefers the message from the response model, falls back to the exception's own Message, and
 * keeps the original exception as the inner exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using RimHttpClient.Exceptions;

namespace QUANOLIO_RICH.Exceptions
{
    public abstract class UiException : Exception
    {
        protected UiException(string title, string message)
            : base(message)
        {
            Title = title;
        }

        protected UiException(string title, RimException rimEx)
            : base(rimEx.ResponseModel?.GetMessage() ?? rimEx.Message, rimEx)
        {
            Title = title;
        }

        public string Title { get; [param: AllowNull] set; }
    }
}
