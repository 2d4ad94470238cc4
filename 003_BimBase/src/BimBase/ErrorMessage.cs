/*
 * Carries the text and window caption of a failure; the parameterless constructor starts both as
 * empty strings, and the other constructor stores them as given.
 */
using System;

namespace BimBase
{
    public class ErrorMessage
    {
        public string Message { get; set; }
        public string Caption { get; set; }

        public ErrorMessage()
        {
            Message = String.Empty;
            Caption = String.Empty;
        }

        public ErrorMessage(string message, string caption)
        {
            Message = message;
            Caption = caption;
        }
    }
}
